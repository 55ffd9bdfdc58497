/*
 * Shows the messages, file dialogs and ranges window that a HostReportUserControlViewModel asks
 * for. The constructor makes the control the view model's view and data context and subscribes to
 * its ranges event. Each dialog method returns the user's choice, or null on cancel, and a
 * confirmed ranges choice is passed back to the view model through SetParameterValues.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Sage.Business.Reporting.Entities;
using Sage.LANRENO.Shell.Events;
using Sage.LANRENO.Shell.Interfaces;
using Sage.LANRENO.Shell.ViewModels;

namespace Sage.LANRENO.Shell
{
    /// <summary>
    /// The report plug-in's window: its view model puts the report panel in as Content; this
    /// control shows the messages and dialogs the view model asks for and the ranges window.
    /// </summary>
    public class HostReportUserControl : UserControl, IHostReportUserControlViewModelView
    {
        public HostReportUserControl(HostReportUserControlViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = viewModel;
            // The view model calls back into this control through View for its error messages and
            // file prompts.
            viewModel.View = this;
            viewModel.OpenRangesWindowEvent += ViewModel_OpenRangesWindowEvent;
        }

        public HostReportUserControlViewModel ViewModel { get; private set; }

        public void ShowError(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void ShowFileError(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public string AskForFileCode(string title, string question, List<string> codes)
        {
            using (var viewModel = new SelectFileCodeWindowViewModel(title, question, codes))
            {
                var window = new SelectFileCodeWindow(viewModel);
                window.ShowDialog();
                // DialogResultValue is false when the window is not confirmed, so the caller gets
                // null for a cancel instead of a table file name; the using block disposes the
                // view model once the window has closed.
                return window.DialogResultValue ? viewModel.SelectedTableFilename : null;
            }
        }

        public string AskForFileName(string title, string fileLocation, string filter, List<FileSelectionItem> files, string userID, string password)
        {
            var dialog = new OpenFileDialog { Title = title, InitialDirectory = fileLocation, Filter = filter };
            // ShowDialog returns false or null when the dialog is cancelled, and both map to null.
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        private void ViewModel_OpenRangesWindowEvent(object sender, OpenRangesWindowEventArguments args)
        {
            // The rows were read from the source data file before the event was raised.
            var window = new RangesWindow(args);
            // Only a true result writes values back; a cancelled or closed window leaves the
            // parameter's current values unchanged.
            if (window.ShowDialog() == true)
            {
                // The chosen IDs are stored under the field name that the event carried, so they
                // go to the parameter that opened the window.
                ViewModel.SetParameterValues(args.ParameterFieldName, window.SelectedIDs);
            }
        }
    }
}
