// Stand-in for Sage.LS1.UserAssistanceUI.AssistancePaneAtrributesCollection (the maker's help window library).
using System.Collections.ObjectModel;

namespace Sage.LS1.UserAssistanceUI
{
    public class AssistancePaneAtrributesCollection : Collection<AssistancePaneAttributes>
    {
    }
}
