using System;
using System.Collections.Generic;

namespace Sage.LANRENO.Shell.Events
{
    /// <summary>
    /// What the ranges window shows for one tsRange parameter: the rows to choose from and the
    /// values chosen so far.
    /// </summary>
    public class OpenRangesWindowEventArguments : EventArgs
    {
        public string ParameterFieldName { get; set; }
        public string PromptText { get; set; }
        public IEnumerable<SelectionItem> AvailableSelections { get; set; }
        public IEnumerable<string> SelectedItemValues { get; set; }
    }

    /// <summary>
    /// One row offered in the ranges window.
    /// </summary>
    public class SelectionItem
    {
        public string ID { get; set; }
        public string Description { get; set; }
    }
}
