using System;
using System.Threading;
using Sage.LANRENO.MvvmInfrastructure.ViewModels;
using Sage.UI.AppShell;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;

namespace Sage.LANRENO.Desktop.ViewModels.ViewModels
{
	/// <summary>
	/// A document tab hosting a task window. Its header follows the DocumentTitle setting that the
	/// window reports.
	/// </summary>
	public class TaskTabViewModel : ViewModelBase, IDisposable
	{
		/// <summary>
		/// Changed only through Interlocked, so the cleanup in Dispose runs at most once, even when
		/// called concurrently.
		/// </summary>
		private volatile int _disposeCount = 0;
		private int _nMaximumDisplayableHeaderTextLength = 25;
		private string _strHeaderText = string.Empty;
		private bool _windowShown = false;
		private IContentWindow _window;

		public TaskTabViewModel()
		{
		}

		public bool IsWaitingForSettings { get; set;}

		public ITask Task { get; set; }

		public IContentWindow Window
		{
			get { return _window; }
			set
			{
				// The window replaced no longer drives this tab's header.
				if (_window is ISettings)
					(_window as ISettings).SettingsChanged -= Window_SettingsChanged;
				_window = value;

				if (Window is ISettings)
					(Window as ISettings).SettingsChanged += Window_SettingsChanged;
			}
		}

		public string HeaderText
		{
			get { return _strHeaderText; }
			set
			{
				// Null is ignored. A new title is pushed back to the window's DocumentTitle, so
				// header and window stay in step.
				if (value != null && value != _strHeaderText)
				{
					_strHeaderText = value;
					RaisePropertyChanged("HeaderText");
					RaisePropertyChanged("TruncatedHeaderText");
					ISettings settings = Window as ISettings;
					if (settings != null)
						settings.DocumentTitle = value;
				}
			}
		}

		public string TruncatedHeaderText
		{
			get
			{
                // Null or empty text is returned as is. A 30-character header becomes its first 25
                // characters plus "...", 28 in all.
                if (String.IsNullOrEmpty(HeaderText) || HeaderText.Length <= _nMaximumDisplayableHeaderTextLength)
					return HeaderText;
				return HeaderText.Substring(0, _nMaximumDisplayableHeaderTextLength) + "...";
			}
			set { HeaderText = value; }
		}

		/// <summary>Gets or sets the content.</summary>
		/// <value>The content.</value>
		public object Content { get; set; }

        private bool InWindowSettingsChanged { get; set; }

        #region Public Methods

        public void ShowWindow()
		{
			// Shows the window at most once; later calls do nothing.
			if (_windowShown == false && Window != null)
			{
				Window.Show();
				_windowShown = true;
				var settings = Window as ISettings;
				if (settings != null)
					settings.IsActive = true; // do this AFTER _windowShown has been set
			}
		}

		#endregion Public Methods

		#region IDisposable implementation

		/// <summary>
		/// Disposes the content of this view model.
		/// </summary>
		public void Dispose()
		{
			if (Interlocked.Increment(ref _disposeCount) == 1)
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		protected virtual void Dispose(bool bDisposing)
		{
			// If the window is not shown, then it is not a real object and should not
			//  be disposed of for real, but only should clean up it's proxy object.
			//  Disposing the real object when the proxy is disposed could lead to the person
			//	doing an unsuccessful Task getting a window with no Task associated with
			//	it.
			if (bDisposing == false || _windowShown == false)
				return;

			// Content is disposed only once the window has been shown, as the guard above
			// requires.
			if (Content is IDisposable)
			{
				((IDisposable) Content).Dispose();
			}
		}

		#endregion IDisposable implementation

		private string GetSettingValue(string strSettingsXML, string strSettingName)
		{
			// Returns an empty string when the XML cannot be parsed or the Settings element or
			// named element is missing. Callers cannot tell a missing value from an empty one.
			string strValue = string.Empty;
			try
			{
				strValue = XDocument.Parse(strSettingsXML).Element("Settings").Element(strSettingName).Value;
			}
			catch
			{ }
			return strValue;
		}

		private void Window_SettingsChanged(object sender, SettingsChangedEventArguments args)
		{
			// The work is queued on the WPF dispatcher, so it runs later on the UI thread, not
			// inside the raising call.
			Application.Current.Dispatcher.BeginInvoke
			(
				new Action
				(
					()=>
					{
                        // Setting HeaderText or the window XML below can raise SettingsChanged
                        // again. This flag stops such a nested run.
                        if (InWindowSettingsChanged)
                            return;

                        InWindowSettingsChanged = true;

                        try
                        {     
		                    ISettings settingsWindow = Window as ISettings;
		                    // For a TaskReference, settings come from the task it refers to.
		                    ISettings settingsTask = (Task is TaskReference ? (Task as TaskReference).ReferencedTask : Task) as ISettings;
		                    if (settingsWindow != null && settingsTask != null && GetSettingValue(args.XML, "IsUsable") == "true")
		                    {								
								string settingTitle = GetSettingValue(args.XML, "DocumentTitle");
			                    // On the first usable event after waiting, the task's stored
			                    // settings are copied into the window once, and the title is taken
			                    // from them rather than from the event.
			                    if (IsWaitingForSettings && !string.IsNullOrEmpty(settingsTask.XML))
			                    {
			                        IsWaitingForSettings = false;
			                        settingsWindow.XML = settingsTask.XML;

									settingTitle = GetSettingValue(settingsTask.XML, "DocumentTitle");
								}
								
								// An empty title leaves the current header unchanged.
								if (!string.IsNullOrEmpty(settingTitle))
									HeaderText = settingTitle;
		                    }
                        }

                        finally
                        {
                            InWindowSettingsChanged = false;
                        }
					}
				)
			);
		}
	}
}
