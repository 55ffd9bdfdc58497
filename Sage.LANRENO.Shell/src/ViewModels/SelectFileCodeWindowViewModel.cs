/*
 * Backs a dialog that asks the user to pick one table filename from a list the caller supplies.
 * The constructor checks its arguments and copies the list into an observable collection for the
 * view to bind to, and the view writes the chosen name into SelectedTableFilename. The OK, Cancel
 * and Help commands act only through View, which must be assigned after construction or each
 * command does nothing. OK sets a true dialog result before closing, while Cancel closes without
 * setting it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Sage.LANRENO.MvvmInfrastructure.ViewModels;
using Sage.LANRENO.MvvmInfrastructure.Commands;

namespace Sage.LANRENO.Shell.ViewModels {
	public class SelectFileCodeWindowViewModel : ViewModelBase, IDisposable {
		#region fields
		private RelayCommand _helpCommand = null;
		private RelayCommand _okCommand = null;
		private RelayCommand _cancelCommand = null;
		private ObservableCollection<String> _listTableFilenames = null;
		private string _strTableFilenamesDescription = "";
		#endregion fields

		#region constructors
		/// <summary>
		/// An empty title or question is rejected just like null, both with ArgumentNullException.
		/// An empty list is accepted, but then nothing can be selected and OK stays disabled.
		/// </summary>
		public SelectFileCodeWindowViewModel(string dialogTitle,string question,List<string> listTableFilenames) {
			if (String.IsNullOrEmpty(dialogTitle)) {
				throw new ArgumentNullException("dialogTitle");
			}
			if (String.IsNullOrEmpty(question)) {
				throw new ArgumentNullException("question");
			}
			if (listTableFilenames == null) {
				throw new ArgumentNullException("listTableFilenames");
			}
			DialogTitle = dialogTitle;
			TableFilenamesDescription = question;
			// The list's items are copied, so later changes to the caller's list do not reach the
			// bound collection.
			TableFilenames = new ObservableCollection<string>(listTableFilenames);
			return;
		}
		#endregion constructors

		#region properties
		public String HelpFile {
			get {
				return "Core.chm";
			}
		}
		public String HelpTopic {
			get {
				return "otherwin/win_9760_file_selection.htm";
			}
		}
		/// <summary>
		/// Any non-empty value counts as a selection for OK, while null or empty leaves OK
		/// disabled.
		/// </summary>
		public string SelectedTableFilename { get; set; }
		public string DisabledOkButtonTooltipText { get { return Properties.Resources.DisabledUntilTableFilenameSelectedTooltipText; } }
		public string TableFilenamesDescription {
			get {
				return _strTableFilenamesDescription;
			}
			set {
				// Assigning an equal value raises no change notification.
				if (value != _strTableFilenamesDescription) {
					_strTableFilenamesDescription = value;
					RaisePropertyChanged("TableFilenamesDescription");
				}
				return;
			}
		}
		public ObservableCollection<string> TableFilenames {
			get {
				return _listTableFilenames;
			}
			set {
				if (value != _listTableFilenames) {
					_listTableFilenames = value;
					RaisePropertyChanged("TableFilenames");
				}
				return;
			}
		}
		public string DialogTitle { get; set; }
		public ISelectFileCodeWindowViewModelView View { get; set; }


		private bool IsTableFilenameSelected {
			get {
				return !String.IsNullOrEmpty(SelectedTableFilename);
			}
		}
		#endregion properties

		#region commands
		public RelayCommand HelpCommand {
			get {
				// Each command is built once on first access and then cached, so every binding
				// gets the same instance.
				return _helpCommand ?? (_helpCommand = new RelayCommand(
				   parameter => {
					   if (View != null) {
						   View.ShowHelp(HelpFile,HelpTopic);
					   }
					   return;
				   },
				   parameter => true));
			}
		}
		public RelayCommand OKCommand {
			get {
				return _okCommand ?? (_okCommand = new RelayCommand(
				   parameter => {
					   // Without an attached view the command does nothing and the dialog stays
					   // open.
					   if (View != null) {
						   // Cancel never sets this value, so the caller can tell OK from Cancel
						   // by whether it is true.
						   View.DialogResultValue = true;
						   View.CloseView();
					   }
					   return;
				   },
				   parameter=> IsTableFilenameSelected));
			}
		}
		public RelayCommand CancelCommand {
			get {
				return _cancelCommand ?? (_cancelCommand = new RelayCommand(
				   parameter => {
					   if (View != null) {
						   View.CloseView();
					   }
					   return;
				   },
				   parameter => true));
			}
		}
		#endregion commands

		#region IDisposable
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(Boolean disposing) {
			if (disposing) {
			}
			return;
		}
		#endregion
	}
}
