namespace Sage.LANRENO.Desktop.ViewModels.ViewModels
{
	#region "UsingDirectives"

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using Dragablz;
    using Desktop.Infrastructure.Interfaces.Service_Interfaces;
	using Unity;
	using MvvmInfrastructure.Commands;
	using MvvmInfrastructure.ViewModels;
	using Sage.LANRENO.Desktop.Core.Entities;
	using Sage.LANRENO.Desktop.Core.Interfaces;
	using Sage.LANRENO.Desktop.ViewModels.Properties;
	using Sage.LANRENO.Desktop.Infrastructure.Utilities;
	using Sage.Diagnostics;
	using Sage.UI.AppShell;

	#endregion

	#region "Usages"

	using ViewModelBase = MvvmInfrastructure.ViewModels.ViewModelBase;

	#endregion

	/// <summary>
	/// View model for IContentUserControl.
	/// </summary>
	public class ContentUserControlViewModel : ViewModelBase, IContentWindows, IEnumerable, IDisposable
	{
		/// <summary>
		/// Count of instances that have been disposed.
		/// </summary>
		private volatile int _disposeCount;

        /// <summary>
        /// Current Report Window names.
        /// </summary>
        private SortedDictionary<int, Tuple<string, string>> _CurrentCrystalReportWindows = new SortedDictionary<int, Tuple<string, string>>();

        /// <summary>
        /// The main view’s TabablzControl control’s tab item list.
        /// </summary>
        private ObservableCollection<TaskTabViewModel> _listTabs = new ObservableCollection<TaskTabViewModel>();

        /// <summary>
        /// List names of translated name from Report File names to past possible parameter values in XML.
        /// </summary>
        private Dictionary<string, string> _dictReportFilenameToParameterValuesXMLDictionary;

        /// <summary>
        /// The Command to add the default Crystal report.
        /// </summary>
        private RelayCommand _cmdAddDefaultCrystalReportCommand;

        /// <summary>
        /// The Command to add a selected Crystal report.
        /// </summary>
        private RelayCommand _cmdAddASelectedCrystalReportCommand;

        /// <summary>
        /// The Command to save report parameter values so they can bengr restored for the same report at a later date eg after a refresh.
        /// </summary>
        private RelayCommand _cmdSaveReportParametersCommand;

        /// <summary>
        /// Command to restore report parameter values after a refresh.
        /// </summary>
        private RelayCommand _cmdRestoreReportParametersCommand;

        /// <summary>
        /// RelayCommand to add default web page.
        /// </summary>
        private RelayCommand _cmdAddDefaultWebPageCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentUserControlViewModel"/> class.
        /// </summary>        
        /// <param name="mainvm">Parent mainwindow view model.</param>
        /// <param name="iContentUserControl">Associated content view.</param>
        /// <exception cref="ArgumentNullException">mainvm is null.</exception>
        public ContentUserControlViewModel(MainWindowViewModel mainvm, IContentUserControl iContentUserControl)
        {
            // Every later step reads MainVM and its container, so a null parent is rejected before
            // anything is assigned.
            if (mainvm == null)
            {
                throw new ArgumentNullException("mainvm");
            }

            this.MainVM = mainvm;

            Container = mainvm.Container;            
            // The task service is resolved once here; the launch and reopen commands all go
            // through this instance.
            this.TaskService = Container.Resolve<Desktop.Infrastructure.Interfaces.Service_Interfaces.ITaskService>();

            // The view may be null; every call into it below checks for null first.
            this.ContentUserControl = iContentUserControl;
        }

        /// <summary>
        /// Gets the main window view model.
        /// </summary>
        public MainWindowViewModel MainVM { get; private set; }

		/// <summary>
		/// Gets or sets the view model’s main view’s TabablzControl control’s tab item list.
		/// </summary>
		public ObservableCollection<TaskTabViewModel> Tabs
		{
			get { return this._listTabs; }

			set
			{
				// Replacing the collection rather than editing it is how reorders and resets reach
				// the view, so the change notice is raised only on a new instance.
				if (this._listTabs != value)
				{
					this._listTabs = value;
					this.RaisePropertyChanged("Tabs");
				}
			}
		}

        /// <summary>
        /// Gets the view model’s main view’s TabablzControl control’s tab item event handler.
        /// </summary>
        public ItemActionCallback ClosingTabItemHandler
		{
			// A new callback is built on each read; the handler is static, so each one behaves the
			// same.
			get { return new ItemActionCallback(HandleClosingTabItem); }
		}

        /// <summary>
        /// The Task service.
        /// </summary>
        public Desktop.Infrastructure.Interfaces.Service_Interfaces.ITaskService TaskService { get; set; }

        ///<Summary>
        ///  Get window information of all content windows shown.
        ///<Summary>
        ///<Returns>
        ///  T1 TaskID, T2 WindowName, T3 WindowSettingsXML.
        ///<Returns>
        public Collection<Tuple<string, string, string>> ContentWindowsInfo
        {
            get 
            {
                Collection<Tuple<string, string, string>> contentInfos = new Collection<Tuple<string, string, string>>();
                foreach (TaskTabViewModel tab in this.Tabs)
                {
                    // Tabs without a window or task are skipped, so the result can be shorter than
                    // Tabs.
                    if (tab == null
                        || tab.Window == null
                        || tab.Task == null)
                        continue;

                    ISettings settings = tab.Window as ISettings;
                    if( settings ==  null
                        || settings.XML == null )
                        continue;

                    // The document name is trimmed here but not in the save and restore commands,
                    // so their keys may differ from this value.
                    contentInfos.Add(new Tuple<string, string, string>(tab.Task.ID, tab.Window.GetDocumentName().Trim(), settings.XML));
                }

                return contentInfos;
            }
        }
                
        ///<Summary>
        ///  Get Content Windows Dictionary.
        ///<Summary>
        ///<Returns>
        ///  int Index, T1 ITAsk, T2 IContentWindow.
        ///<Returns>
        public Dictionary<int, Tuple<ITask, IContentWindow>> CurrentContentWindows
        {
            get
            {
                Dictionary<int, Tuple<ITask, IContentWindow>> dict = new Dictionary<int, Tuple<ITask, IContentWindow>>();
                foreach (TaskTabViewModel tab in this.Tabs)
                {
                    if (tab == null
                        || tab.Window == null
                        || tab.Task == null)
                        continue;

                    // The key is the tab's current position, found again by window ID; two tabs
                    // whose windows share an ID map to the same key and Add throws.
                    dict.Add(Indexof(tab.Window.ID), new Tuple<ITask, IContentWindow>(tab.Task, tab.Window));
                }

                return dict;
            }
        }

        /// <summary>
        /// Gets RelayCommand to add default webpage.
        /// </summary>
        public RelayCommand AddDefaultWebPageCommand
		{
			get { return _cmdAddDefaultWebPageCommand ?? (_cmdAddDefaultWebPageCommand = new RelayCommand(o =>
			{
				this.TaskService.LaunchDefaultWebPageTask();
			}, o =>
			{
				return true;
			})); }
		}

        /// <summary>
        /// Gets RelayCommand to add default Crystal report.
        /// </summary>
        public RelayCommand AddDefaultCrystalReportCommand
        {
            get
            {
                return this._cmdAddDefaultCrystalReportCommand
                    ?? (this._cmdAddDefaultCrystalReportCommand =
                        new RelayCommand(
                            o =>
                            {
                                this.TaskService.LaunchDefaultCrystalReportTask();
                            },
                            o =>
                            {
                                return true;
                            }));
            }
        }

        /// <summary>
        /// Gets RelayCommand to add the selected Crystal report.
        /// </summary>
        public RelayCommand AddASelectedCrystalReportCommand
        {
            get
            {
                return this._cmdAddASelectedCrystalReportCommand
                    ?? (this._cmdAddASelectedCrystalReportCommand =
                        new RelayCommand(
                            o =>
                            {
                                this.TaskService.LaunchASelectedCrystalReportTask();
                            },
                            o =>
                            {
                                return true;
                            }));
            }
        }

        /// <summary>
        /// Gets RelayCommand to save parameter values so they any be restored for the same report at a later data eg after a refresh.
        /// </summary>
        public RelayCommand SaveReportParametersCommand
        {
            get
            {
                return this._cmdSaveReportParametersCommand
                    ?? (this._cmdSaveReportParametersCommand =
                        new RelayCommand(
                            o =>
                            {
                                // Saving keys on document name, so two open tabs of the same
                                // report keep only the last one's XML.
                                foreach (TaskTabViewModel tab in this.Tabs)
                                {
                                    if (tab == null
                                        || tab.Window == null)
                                        continue;

                                    ISettings settings = tab.Window as ISettings;
                                    if (settings == null
                                        || string.IsNullOrEmpty(settings.XML))
                                        continue;

                                    string sFilename = tab.Window.GetDocumentName();
                                    // The indexer overwrites an earlier snapshot for the same file
                                    // instead of throwing on a duplicate key.
                                    ReportFilenameToParameterValuesXMLDictionary[sFilename] = settings.XML;
                                }
                            },
                            o =>
                            {
                                return true;
                            }));
            }
        }

        /// <summary>
        /// Gets RelayCommand to restore parameter values of all report back to values snapped with SaveReportParametersCommand.
        /// </summary>
        public RelayCommand RestoreReportParametersCommand
        {
            get
            {
                return this._cmdRestoreReportParametersCommand
                    ?? (this._cmdRestoreReportParametersCommand =
                        new RelayCommand(
                            o =>
                            {
                                foreach (TaskTabViewModel tab in this.Tabs)
                                {
                                    if (tab == null
                                        || tab.Window == null)
                                        continue;

                                    ISettings settings = tab.Window as ISettings;
                                    if (settings == null)
                                        continue;

                                    string sFilename = tab.Window.GetDocumentName();
                                    // Tabs whose report was never saved keep their current XML.
                                    if (ReportFilenameToParameterValuesXMLDictionary.ContainsKey(sFilename))
                                    {
                                        settings.XML = ReportFilenameToParameterValuesXMLDictionary[sFilename];
                                    }
                                }
                            },
                            o =>
                            {
                                return true;
                            }));
            }
        }

        /// <summary>
        /// Gets the number of content windows within the content user control.
        /// </summary>
        public int Count { get { return this.Tabs.Count; } }

        /// <summary>
        /// Gets or sets the dependency injection container.
        /// </summary>
        private UnityContainer Container { get; set; }

        /// <summary>
        /// Gets or sets the associated content view.
        /// </summary>
        private IContentUserControl ContentUserControl { get; set; }

        /// <summary>
        /// Gets the ReportFilenameToParameterValuesXMLDictionary.
        /// </summary>
        /// <value>The ReportFilenameToParameterValuesXMLDictionary.</value>
        private Dictionary<string, string> ReportFilenameToParameterValuesXMLDictionary
        {
            get
            {
                // Created on first use, so save and restore never see a null dictionary.
                if (this._dictReportFilenameToParameterValuesXMLDictionary == null)
                {
                    this._dictReportFilenameToParameterValuesXMLDictionary = new Dictionary<string, string>();
                }

                return this._dictReportFilenameToParameterValuesXMLDictionary;
            }
        }

		#region "Interface Implementations"

		#region "IContentWindows"

		/// <summary>
		/// Moves a tab to the first of all the tabs in the Tabs collection.
		/// </summary>
		/// <param name="nIndex">Index in Tabs collection.</param>
		public void MakeTabFirstInCollection(int nIndex)
		{
            // Index 0 is already first, and out-of-range indexes are ignored; for example, with
            // tabs A, B, C and index 2 the result is C, A, B.
            if (nIndex > 0
                && nIndex < this.Tabs.Count)
            {
                ObservableCollection<TaskTabViewModel> listTabs = new ObservableCollection<TaskTabViewModel>();
                listTabs.Add(this.Tabs[nIndex]);

                for (int i = 0; i < this.Tabs.Count; ++i)
                {
                    if (i != nIndex)
                        listTabs.Add(this.Tabs[i]);
                }

                // A new collection is assigned instead of moving items in place, so the view gets
                // one Tabs change.
                this.Tabs = listTabs;
            }
		}

		/// <summary>
		/// Releases resources that are bound to the ContentUserControl.
		/// Close tabs in main content user control.
		/// </summary>
		public void ReleaseResources()
		{
			#region "LXR#103232 - Close tab specific issue - ReleaseResources"

			// Unlike the targeted close paths, CanClose is not asked here: every window is closed,
			// and a failing Close does not stop the loop.
			foreach (TaskTabViewModel tabItem in this.Tabs)
			{
				// Destroy child disposable content, if any.

				try
				{
					if (tabItem.Window != null)
					{
						tabItem.Window.Close();
					}
				}
				catch
				{	// ignore any error
				}

				// Content is disposed even when Close threw, so each tab's content is released
				// once per call.
				IDisposable disposableContent = tabItem.Content as IDisposable;
				if (disposableContent != null)
				{
					disposableContent.Dispose();
				}
			}

			// The collection is replaced, not cleared, so removal does not raise item notices on
			// the old list while tabs are being torn down.
			this.Tabs = new ObservableCollection<TaskTabViewModel>();

			#endregion "LXR#103232 - Close tab specific issue - ReleaseResources"
		}

        /// <summary>
        /// Close all Crystal report and web tabs in main content user control.
        /// </summary>
        public void CloseReportAndWebTabs()
        {
            // Walks backwards so RemoveAt does not shift the indexes still to be visited.
            for (int index = this.Tabs.Count - 1; index >= 0; --index)
            {
                if (this.IsReportOrWebTab(this.Tabs[index]))
                {
                    bool success = true;
                    IDisposable disposableContent = this.Tabs[index].Content as IDisposable;
                    IContentWindow window = this.Tabs[index].Window;
                    if (window != null)
                    {
                        if (window.CanClose())
                        {
                            window.Close();
                        }
                        else
                        {
                            // A window that refuses to close keeps its tab and its content, as
                            // when the user closes the tab.
                            success = false;
                        }
                    }

                    if (success && disposableContent != null)
                    {
                        disposableContent.Dispose();
                    }

                    if (success)
                        this.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Close all Crystal report tabs in main content user control.
        /// </summary>
        /// <param name="allTabs">Current content windows.</param>
        /// <exception cref="ArgumentNullException">allTabs is null.</exception>
        public void CloseReportWindows(Dictionary<int, Tuple<ITask, IContentWindow>> allTabs)
        {
            if (allTabs == null)
            {
                throw new ArgumentNullException("allTabs");
            }

            // The loop count comes from allTabs while indexing goes into Tabs, so allTabs must
            // have no more entries than Tabs.
            for (int index = allTabs.Keys.Count - 1; index >= 0; --index)
            {
                var tab = this.Tabs[index];
                if (tab.Task != null
                    && tab.Window != null
                    && tab.Task.TypeDescription.StartsWith("Crystal", StringComparison.OrdinalIgnoreCase))
                {
                    string sXMLSettings = string.Empty;
                    ISettings settings = tab.Window as ISettings;
                    if (settings != null)
                    {
                        sXMLSettings = settings.XML;
                    }
                    // The key is the tab's position before removal; OpenReportWindows uses it to
                    // put the reopened tab back in place. Add throws if that index was already
                    // stored and not cleared.
                    this._CurrentCrystalReportWindows.Add(index, new Tuple<string, string>(tab.Window.GetDocumentName(), sXMLSettings));

                    // A window that refuses to close is still disposed and removed from the tabs.
                    if (tab.Window.CanClose())
                    {
                        tab.Window.Close();
                    }

                    IDisposable disposableContent = tab.Content as IDisposable;
                    if (disposableContent != null)
                    {
                        disposableContent.Dispose();
                    }

                    this.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Open report tabs in main content user control.
        /// </summary>
        /// <param name="allTabs">After a refresh (allTabs) might/might not contain saved Report Full Filename Paths.</param>
        /// <exception cref="ArgumentNullException">allTabs is null.</exception>
        public void OpenReportWindows(Dictionary<int, Tuple<ITask, IContentWindow>> allTabs)
        {
            if (allTabs == null)
            {
                throw new ArgumentNullException("allTabs");
            }

            List<Tuple<int, int, string>> listTabIndexes = new List<Tuple<int, int, string>>();

            // Taken before any report is reopened; if no tabs existed, the reopened ones are left
            // in the order they were added.
            bool bTabsExisted = this.Tabs.Count > 0;

            // SortedDictionary gives keys in ascending order, so lower original positions are
            // restored first.
            foreach (int i in this._CurrentCrystalReportWindows.Keys)
            {
                // Item2 is the position the reopened tab will take at the end of Tabs, read before
                // it is executed and added.
                listTabIndexes.Add(new Tuple<int, int, string>(i, this.Tabs.Count, this._CurrentCrystalReportWindows[i].Item1));

                TaskInfo taskInfo = TaskService.CreateReportTask(this._CurrentCrystalReportWindows[i].Item1);
                ISettings taskSettings = taskInfo.SourceTask as ISettings;
                // Empty saved XML is not written back, so the new task keeps its own default
                // parameters.
                if (taskSettings != null
                    && !string.IsNullOrEmpty(this._CurrentCrystalReportWindows[i].Item2))
                {
                    taskSettings.XML = this._CurrentCrystalReportWindows[i].Item2;
                }

                // Executing the task is expected to add its tab through AddWindow at the end of
                // Tabs.
                taskInfo.Execute();
            }

            if (bTabsExisted)
            {
                ObservableCollection<TaskTabViewModel> listTabs = this.Tabs;
                foreach (Tuple<int, int, string> t in listTabIndexes)
                {
                    // Each move returns a new list (an index out of range returns the same one),
                    // so later moves work on the result of earlier ones.
                    listTabs = this.InsertTabAtIndex(t.Item1, t.Item2, listTabs);
                }

                this.Tabs = listTabs;
            }

            // Cleared after every reopen, so a later CloseReportWindows starts with no leftover
            // keys.
            this._CurrentCrystalReportWindows.Clear();
        }

		/// <summary>
		/// Adds window to end of content windows' list.
		/// </summary>
		/// <param name="task">Task associated with window.</param>
		/// <param name="window">Window to add.</param>
		/// <exception cref="ArgumentNullException"><paramref name="task" /> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="window" /> is null.</exception>
		public void AddWindow(ITask task, IContentWindow window)
		{
			// The third argument names the owner used in validation messages.
			ArgumentValidator.ValidateNonNullReference(task, "task", "ShellContentWindowCollection");
			ArgumentValidator.ValidateNonNullReference(window, "window", "ShellContentWindowCollection");

			// Add window if it's not already present in collection
			if (!((IContentWindows)this).Contains(window.ID))
			{
				// Add to end of tab list
				int nIndex = this.Count;

				if (this.ContentUserControl != null)
				{
					this.ContentUserControl.InsertTab(nIndex, task, window);
				}
			}

			// While the main window is initializing, the new tab is added but not brought to the
			// front.
			if (!MainVM.Initializing)
			{
				((IContentWindows)this).ShowWindow(window.ID);
			}
		}

		/// <summary>
		/// Adds window to the specified index within content windows' list.
		/// </summary>        
		/// <param name="task">Task associated with window.</param>
		/// <param name="window">Window to add.</param>
		/// <param name="nIndex">Position where item is to be added.</param>
		/// <exception cref="ArgumentNullException"><paramref name="task" /> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="window" /> is null.</exception>
		public void AddWindow(ITask task, IContentWindow window, int nIndex)
		{
			ArgumentValidator.ValidateNonNullReference(task, "task", "ShellContentWindowCollection");
			ArgumentValidator.ValidateNonNullReference(window, "window", "ShellContentWindowCollection");

			// Indexes past the end are clamped to append; for example, with 3 tabs an index of 7
			// inserts at 3.
			int nInsertIndex = nIndex > this.Count - 1 ? this.Count : nIndex;

			// Add window if it's not already present in collection
			if (!((IContentWindows)this).Contains(window.ID))
			{
				if (this.ContentUserControl != null)
				{
					this.ContentUserControl.InsertTab(nInsertIndex, task, window);
				}
			}

			((IContentWindows)this).ShowWindow(window.ID);
		}

		/// <summary>
		/// Clears the contents of the content windows' collection.
		/// </summary>
		public void Clear()
		{
			// Removes from the end so each index stays valid as the count drops.
			for (int i = this.Count - 1; i >= 0; --i)
			{
				((IContentWindows)this).RemoveAt(i);
			}
		}

		/// <summary>
		/// Determines whether the content windows' collection contains the specified window.
		/// </summary>
		/// <param name="strContentWindowID">ID of content window to check.</param>
		/// <returns>true if window is present; otherwise, false.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="strContentWindowID" /> is null.</exception>
		/// <exception cref="ArgumentException"><paramref name="strContentWindowID" /> is empty.</exception>
		public bool Contains(string strContentWindowID)
		{
			// Null or empty IDs are rejected here; Indexof itself accepts them and returns -1.
			ArgumentValidator.ValidateNonEmptyString(strContentWindowID, "strContentWindowID", "ShellContentWindowCollection");

			return this.Indexof(strContentWindowID) != -1;
		}

		/// <summary>
		/// Searches for the specified content window and returns the zero-based index of the first
		/// occurrence within the content windows' collection.
		/// </summary>
		/// <param name="strContentWindowID">ID of content window to locate.</param>
		/// <returns>Zero-based index of first occurrence of specified window; if not found, returns -1.</returns>
		public int Indexof(string strContentWindowID)
		{
			// The first match wins, so a duplicate window ID always resolves to the earlier tab.
			int i = 0;

			foreach (TaskTabViewModel tabViewModel in this.Tabs)
			{
				// Tabs without a window are never matched, but still count toward the position.
				if (tabViewModel.Window != null &&
					tabViewModel.Window.ID == strContentWindowID)
				{
					return i;
				}

				 ++i;
			}

			return -1;
		}

		/// <summary>
		/// Gets the content window item given its ID within the content windows' collection.
		/// </summary>
		/// <param name="strContentWindowID">ID of content window to locate.</param>
		/// <returns>Content window item.</returns>
		/// <exception cref="ArgumentException">Index must be non-negative and less than the size of the collection.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The specified index is out of range.</exception>
		public IContentWindow Item(string strContentWindowID)
		{
			int i = this.Indexof(strContentWindowID);
			// An ID that is not found gives -1, which fails this range check instead of reaching
			// the indexer.
			ArgumentValidator.ValidateIntegerRange(i, "nIndex", "ShellContentWindowCollection", 0, this.Count - 1);

			return this.Tabs[i].Window;
		}

		/// <summary>
		/// Gets the content window item at the specified index within the content windows' collection.
		/// </summary>
		/// <param name="nIndex">Zero-based index of content window to get.</param>
		/// <returns>Content window item.</returns>
		/// <exception cref="ArgumentException">Index must be non-negative and less than the size of the collection.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The specified index is out of range.</exception>
		public IContentWindow ItemAt(int nIndex)
		{
			ArgumentValidator.ValidateIntegerRange(nIndex, "nIndex", "ShellContentWindowCollection", 0, this.Count - 1);

			return this.Tabs[nIndex].Window;
		}

		/// <summary>
		/// Removes the content window associated with the specified ID within the content windows' collection.
		/// </summary>
		/// <param name="strContentWindowID">ID of content window to remove.</param>
		public void Remove(string strContentWindowID)
		{
			((IContentWindows)this).RemoveAt(this.Indexof(strContentWindowID));
		}

		/// <summary>
		/// Removes the content window at the specified index within the content windows' collection.
		/// </summary>
		/// <param name="nIndex">Zero-based index of content window to remove.</param>
		/// <exception cref="ArgumentException">Index must be non-negative and less than the size of the collection.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The specified index is out of range.</exception>
		public void RemoveAt(int nIndex)
		{
			ArgumentValidator.ValidateIntegerRange(nIndex, "nIndex", "ShellContentWindowCollection", 0, this.Count - 1);

			this.Tabs.RemoveAt(nIndex);
		}

		/// <summary>
		/// Shows content window associated with the specified ID within the content windows' collection.
		/// </summary>
		/// <param name="strContentWindowID">ID of content window to show.</param>
		public void ShowWindow(string strContentWindowID)
		{
			((IContentWindows)this).ShowWindowAt(this.Indexof(strContentWindowID));
		}

		/// <summary>
		/// Shows content window at the specified index within the content windows' collection.
		/// </summary>
		/// <param name="nIndex">Zero-based index of content window to show.</param>
		/// <exception cref="ArgumentException">Index must be non-negative and less than the size of the collection.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The specified index is out of range.</exception>
		public void ShowWindowAt(int nIndex)
		{
            // With no tabs there is nothing to show, so a -1 from ShowWindow returns quietly
            // instead of failing validation.
            if (this.Count == 0)
                return;
 
			ArgumentValidator.ValidateIntegerRange(nIndex, "nIndex", "ShellContentWindowCollection", 0, this.Count - 1);
			if (this.ContentUserControl != null)
			{
				this.ContentUserControl.ShowWindowAt(nIndex);
			}
		}

		/// <summary>
		/// Returns the task associated with a content window.
		/// </summary>
		/// <param name="strContentWindowID">ID of content window.</param>
		/// <returns>Associated task.</returns>
		public ITask TaskForWindow(string strContentWindowID)
		{
			int nIndex = this.Indexof(strContentWindowID);
			// Index is not checked, so an unknown ID reaches the indexer as -1 and throws
			// ArgumentOutOfRangeException.
			return this.Tabs[nIndex].Task;
		}

		/// <summary>
		/// Returns the task associated with the content window at the specified index.
		/// </summary>
		/// <param name="nIndex">Zero-based index of content window.</param>
		/// <returns>Associated task.</returns>
		/// <exception cref="ArgumentException">Index must be non-negative and less than the size of the collection.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The specified index is out of range.</exception>
		public ITask TaskForWindowAt(int nIndex)
		{
			ArgumentValidator.ValidateIntegerRange(nIndex, "nIndex", "ShellContentWindowCollection", 0, this.Count - 1);

			return this.Tabs[nIndex].Task;
		}

		#endregion "IContentWindows"

		#region "IEnumerable"

		/// <summary>
		/// Retrieves an enumerator that can be used to iterate through the content windows' collection.
		/// </summary>
		/// <returns>Enumerator for content windows.</returns>
		public IEnumerator GetEnumerator()
		{
			return new ContentUserControlViewModel.ContentWindowEnumerator(this);
		}

		#endregion "IEnumerable"

		#endregion "Interface Implementations"

		#region "IDisposable"

		/// <summary>
		/// Destroys resources associated with an instance.
		/// </summary>
		public void Dispose()
		{
			// Only the first call runs the disposal, even if several threads call Dispose at once.
			if (Interlocked.Increment(ref _disposeCount) == 1)
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Called by both the public Dispose() method and object’s finalizer to free resources
		/// owned by the content user control.
		/// </summary>
		/// <param name="bDisposing"><c>true</c> to dispose managed and unmanaged resources; otherwise, <c>false</c>.</param>
		protected virtual void Dispose(bool bDisposing)
		{
		}

		#endregion "IDisposable"

		#region "Private Methods"

		/// <summary>
		/// The event handler for closing TabablzControl tab item.
		/// </summary>
		/// <param name="args">Event handler arguments.</param>
		private static void HandleClosingTabItem(ItemActionCallbackArgs<TabablzControl> args)
		{       
            TaskTabViewModel tabItem
                = ((FrameworkElement)args.DragablzItem).DataContext as TaskTabViewModel;
            if (tabItem != null)
            {
				// Ensure a tab is selected
                try
                {
					// Climbs from the tab control to its Grid and then to the content view; any
					// other layout skips selection.
					Grid tabItemContent = ((TabablzControl)args.Owner).Parent as Grid;
					IContentUserControl contentUserControl = tabItemContent != null ? tabItemContent.Parent as IContentUserControl : null;
					if (contentUserControl != null)
                    {
						contentUserControl.EnsureTabSelected(tabItem);
                    }
                }
                catch
                {	// ignore any error
                }


                bool success = true;
                if (tabItem.Window != null)
                {
                    if (tabItem.Window.CanClose())
                    {
                        tabItem.Window.Close();
                    }
                    else
                    {
                        success = false;
                        // Cancelling keeps the tab in place, and its content is then left
                        // undisposed.
                        args.Cancel();
                    }
                }

                IDisposable disposableContent = tabItem.Content as IDisposable;
                if (success && disposableContent != null)
                {
                    disposableContent.Dispose();
                }
            }
		}

        /// <summary>
        /// Inserts a tab at an index.
        /// </summary>
        /// <param name="origIndex">Index of the tab to move.</param>
        /// <param name="newIndex">Index to move to.</param>
        /// <param name="listTabs">Tabs.</param>
        private ObservableCollection<TaskTabViewModel> InsertTabAtIndex(int origIndex, int newIndex, ObservableCollection<TaskTabViewModel> listTabs) 
        {
            // If either index is out of range the tabs are returned as they are, so a tab whose
            // old position no longer exists stays at the end.
            ObservableCollection<TaskTabViewModel> listResult = listTabs;
            if (origIndex >= 0
                && origIndex < listTabs.Count
                && newIndex >= 0
                && newIndex < listTabs.Count)
            {
                listResult = new ObservableCollection<TaskTabViewModel>();
                // Moves the tab at newIndex into slot origIndex. For example, with tabs A, B, C,
                // D, origIndex 1 and newIndex 3 the result is A, D, B, C.
                for ( int i = 0; i < listTabs.Count; ++i)
                {
                    if (i != origIndex)
                    {
                        if( i != newIndex)
                            listResult.Add(listTabs[i]);
                    }
                    else
                    {
                        listResult.Add(listTabs[newIndex]);
                        // The tab that was in this slot follows the moved one, also when the slot
                        // is the last one.
                        if( origIndex != newIndex)
                            listResult.Add(listTabs[i]);
                    }
                }
            }

            return listResult;
		}

        /// <summary>
        /// Query if it is a report or web tab.
        /// </summary>
        /// <param name="tab">The tab.</param>
        private bool IsReportOrWebTab(TaskTabViewModel tab )
        {
            if (tab.Task != null)
            {
                // Type is decided by the TypeDescription prefix, ignoring case.
                if (tab.Task.TypeDescription.StartsWith("Crystal", StringComparison.OrdinalIgnoreCase) 
                    || tab.Task.TypeDescription.StartsWith("Web", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

		#endregion "Private Methods"

		#region Helper class

		/// <summary>
		/// Enumerator for iterating over provider collection.
		/// </summary>
		internal class ContentWindowEnumerator : IEnumerator, IDisposable
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="ContentWindowEnumerator" /> class.
			/// </summary>
			/// <param name="iContentWindows">Associated iContentWindows.</param>
			public ContentWindowEnumerator(IContentWindows iContentWindows)
			{
				// Index -1 is the position before the first element.
				IsEnumeratorValid = true;
                this.ContentWindows = iContentWindows;
				Index = -1;

                (this.ContentWindows as ContentUserControlViewModel).Tabs.CollectionChanged += Tabs_CollectionChanged;
			}
        
			/// <summary>
			/// Gets the current element in the collection.
			/// </summary>
			public object Current
			{
				get
				{
					// Make sure the enumerator is valid
					if (!this.IsEnumeratorValid)
					{
						string strException = "AttemptingToRetrieveElementFromModifiedCollection";
						EventLogger.WriteMessage("ShellContentWindowEnumerator", strException, MessageType.Error);
						throw new InvalidOperationException(strException);
					}

					// Make sure the enumerator is positioned at a valid place
					if (this.Index == -1 || this.Index >= this.ContentWindows.Count)
					{
						string strException = "AttemptingToRetrieveElementFromInvalidPosition";
						EventLogger.WriteMessage("ShellContentWindowEnumerator", strException, MessageType.Error);
						throw new InvalidOperationException(strException);
					}

					if (this.Index == -1)
					{
						return (null);
					}
			
					return this.ContentWindows.ItemAt(this.Index);
				}
			}

			/// <summary>
			/// Gets a value indicating whether the enumerator has consistent state.
			/// </summary>
			private bool IsEnumeratorValid { get; set; }

			/// <summary>
			/// Gets the content windows being iterated.
			/// </summary>
			private IContentWindows ContentWindows { get; set; }

			/// <summary>
			/// Gets or sets the current index within the content windows collection.
			/// </summary>
			private int Index { get; set; }

			/// <summary>
			/// Stops watching the tabs; foreach calls it when the enumeration ends.
			/// </summary>
			public void Dispose()
			{
				(this.ContentWindows as ContentUserControlViewModel).Tabs.CollectionChanged -= Tabs_CollectionChanged;
			}

			/// <summary>
			/// Sets the enumerator to its initial position, which is before the first element in the
			/// collection.
			/// </summary>
			public void Reset() 
			{
				this.Index = -1;
				this.IsEnumeratorValid = true;
			}

			/// <summary>
			/// Advances the enumerator to the next element of the collection.
			/// </summary>
			/// <returns>
			/// <c>true</c> if the enumerator was successfully advanced to the next element; otherwise,
			/// <c>false</c> if the enumerator has passed the end of the collection.
			/// </returns>
			public bool MoveNext()
			{
				// Make sure the enumerator is valid
				if (!this.IsEnumeratorValid)
				{
					string strException = "AttemptingToEnumerateOverModifiedCollection";
					EventLogger.WriteMessage("ShellContentWindowEnumerator", strException, MessageType.Error);
					throw new InvalidOperationException(strException);
				}

				bool bSuccess = false;
				// Returns false at the end of the collection without moving the index past the
				// last element.
				if (this.ContentWindows.Count > 0 && this.Index + 1 < this.ContentWindows.Count)
				{			
					this.Index ++;
					bSuccess = true;
				}

				return (bSuccess);
			}

            /// <summary>
            /// Changes made before the first MoveNext leave the enumerator valid, because no
            /// element has been read yet.
            /// </summary>
            private void Tabs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
            {
                // Only a change made after enumeration has started invalidates the enumerator;
                // Reset makes it valid again.
                if (this.Index != -1)
                {
                    // Invalidate this enumerator.
                    IsEnumeratorValid = false;
                }
            }
		}

		#endregion Helper class
	}
}
