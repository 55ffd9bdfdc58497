// Stand-in for Sage.LS1.UserAssistanceUI.AssistancePaneAttributes (the maker's help window library):
// the values of one View entry of a user assistance XML file, as the file holds them.
namespace Sage.LS1.UserAssistanceUI
{
    public class AssistancePaneAttributes
    {
        /// <summary>Pane title (schema file).</summary>
        public string Name { get; set; }

        /// <summary>Pane kind (schema file): "Search" lists search results, any other shows topics.</summary>
        public string Type { get; set; }

        public string FormHeight { get; set; }
        public string FormWidth { get; set; }
        public string LocationX { get; set; }
        public string LocationY { get; set; }
    }
}
