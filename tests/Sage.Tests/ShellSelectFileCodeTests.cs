/*
 * Drives SelectFileCodeWindowViewModel through its OK command, using a small view fake that
 * records the dialog result and the close call.
 */
using System.Collections.Generic;
using Sage.LANRENO.Shell.ViewModels;
using Xunit;

namespace Sage.Tests
{
    public class ShellSelectFileCodeTests
    {
        /// <summary>
        /// The fake keeps the dialog result the view model sets and notes when it asks to close.
        /// </summary>
        private class View : ISelectFileCodeWindowViewModelView
        {
            public bool DialogResultValue { get; set; }
            public bool Closed;

            public void ShowHelp(string helpFile, string helpTopic)
            {
            }

            public void CloseView()
            {
                Closed = true;
            }
        }

        [Fact]
        public void OK_IsEnabledOnlyAfterAChoice_AndAcceptsThroughTheView()
        {
            var view = new View();
            var viewModel = new SelectFileCodeWindowViewModel("Accounts File Selection", "Select your Accounting Accounts file:", new List<string> { "Accounts", "Budget" }) { View = view };

            // No file name is chosen yet, so OK starts disabled.
            Assert.False(viewModel.OKCommand.CanExecute(null));
            // Choosing one of the names passed to the constructor enables OK.
            viewModel.SelectedTableFilename = "Budget";
            Assert.True(viewModel.OKCommand.CanExecute(null));
            // Executing OK sets the view's dialog result to true and closes it.
            viewModel.OKCommand.Execute(null);

            Assert.True(view.DialogResultValue);
            Assert.True(view.Closed);
            // The disabled-OK tooltip text is still set after a choice is made.
            Assert.False(string.IsNullOrEmpty(viewModel.DisabledOkButtonTooltipText));
        }
    }
}
