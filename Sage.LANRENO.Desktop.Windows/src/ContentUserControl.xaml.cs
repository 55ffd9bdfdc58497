using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Threading;

using Dragablz;
using Sage.LANRENO.Desktop.Infrastructure.Utilities;
using Sage.LANRENO.Desktop.Core.Interfaces;
using Sage.LANRENO.Desktop.ViewModels.ViewModels;
using Sage.UI.AppShell;
using Sage.UI.WindowsAPI;
using System.Threading.Tasks;
using Sage.UI.CommonDialogsInterfaces;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Sage.LANRENO.Desktop.Infrastructure.Commands;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.LANRENO.Shell;
using Unity;


namespace Sage.LANRENO.Desktop.Windows
{
	//  ****************************************************************************
	/// <summary>
	/// Manages the tasks of a single module, showing each task window
	/// in a tab of the TaskTabControl.
	/// </summary>
	//  ****************************************************************************
	//
	/// <summary>
	/// Interaction logic for ContentUserControl.xaml
	/// </summary>
	internal partial class ContentUserControl : UserControl, IContentUserControl
	{
		#region Constructors

		//  ****************************************************************************
		/// <summary>
		/// Constructor of control.
		/// </summary>
		//  ****************************************************************************
		//
		public ContentUserControl()
		{
			// Created before InitializeComponent, because a width change during XAML loading can
			// already reach WasWindowsFormsHostLoaded.
			LoadedWindowsFormsHostsHashSet = new HashSet<WeakReference<WindowsFormsHost>>();
			InitializeComponent();
		}
		
		#endregion
		
		#region Properties

		//  ****************************************************************************
		/// <summary>
		/// Data context for this control.
		/// </summary>
		//  ****************************************************************************
		//
		public ContentUserControlViewModel ViewModel
		{
			get { return (ContentUserControlViewModel)DataContext; }
			set { DataContext = value; }
		}

		public double ContentWindowOverlayRegionWidth
		{
			get { return (double)GetValue(ContentWindowOverlayRegionWidthProperty); }
			set { SetValue(ContentWindowOverlayRegionWidthProperty, value); }
		}
		public static readonly DependencyProperty ContentWindowOverlayRegionWidthProperty =
			DependencyProperty.Register("ContentWindowOverlayRegionWidth", typeof(double), typeof(ContentUserControl),
				new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnContentWindowOverlayRegionWidthChanged)));

		private HashSet<WeakReference<WindowsFormsHost>> LoadedWindowsFormsHostsHashSet { get; set; }

		#endregion

		public CustomPopupPlacement[] GetDropDownSubmenuPopupPlacement(Size sizePopup, Size sizeTarget, Point ptOffset)
		{
			// Place the popup below our target, aligned with its right edge
			return new CustomPopupPlacement[]
			{
				new CustomPopupPlacement()
                    {
                        // Sets x so the right edges align. A 120-wide target and a 200-wide popup
                        // give x = -80; y puts the popup just under the target.
                        Point = new Point(sizeTarget.Width - sizePopup.Width, sizeTarget.Height)
					}
			};
		}

		//  ****************************************************************************
		/// <summary>
		/// Releases resources just before the user closes this window.
		/// </summary>
		//  ****************************************************************************
		//
		public void ReleaseResources()
		{
			if (ViewModel != null)
			{
				ViewModel.ReleaseResources();
			}
		}

		public void SetWebPageHomeURL(string strHomeURL)
		{
			if (ViewModel != null)
			{
				foreach (var taskTabViewModel in ViewModel.Tabs)
				{
					var settings = taskTabViewModel.Window as ISettings;
					if (settings != null && taskTabViewModel.Window is WebBrowserContentWindow)
					{
						// This replaces the window's whole settings XML, and only web browser tabs
						// receive it. The URL is escaped, as it may hold '&' between query parameters.
						settings.XML = string.Format(CultureInfo.InvariantCulture, @"<Settings><HomeURL>{0}</HomeURL></Settings>", SecurityElement.Escape(strHomeURL));
					}
				}
			}
		}

		public void EnsureTabSelected(object oViewModel)
		{
			var taskTabViewModel = oViewModel as TaskTabViewModel;
			if (taskTabViewModel != null)
			{
				// Iterate through the tabs to find the one
				// showing taskTabViewModel
				int nIndex = 0;
				TaskTabViewModel matchingTaskTabViewModel = null;
				for (nIndex = 0; nIndex < TaskTabControl.Items.Count; nIndex++)
				{
					var item = TaskTabControl.Items[nIndex] as TaskTabViewModel;
					if (item == taskTabViewModel)
					{
						matchingTaskTabViewModel = item;
						break;
					}
				}

				if (matchingTaskTabViewModel != null)
				{
					// nIndex holds the matching position because the loop breaks on the match.
					// Dispatcher.Invoke runs the lambda synchronously, so it reads that value
					// before any later change.
					TaskTabControl.Dispatcher.Invoke(new Action(() => this.TaskTabControl.SelectedIndex = nIndex));
				}
			}
		}

		public void InsertTab(int nIndex, ITask task, IContentWindow window)
		{
			if (task == null)
				throw new ArgumentNullException("task");
			if (window == null)
				throw new ArgumentNullException("window");

			window = CreatePluginWindow(window);

			// Saved settings come from the referenced task, but the tab title still starts from
			// the reference's own ShortName.
			var taskReference = (task is TaskReference) ? (task as TaskReference).ReferencedTask : task;

			// The tab waits for settings only when both the window and the task support ISettings
			// and the task has non-empty XML.
			bool waitingForSettings = (window is ISettings &&
				taskReference is ISettings && !String.IsNullOrEmpty((taskReference as ISettings).XML));

			string strTabTitle = task.ShortName;
			if (waitingForSettings)
			{
				(window as ISettings).XML = (taskReference as ISettings).XML;
				try
				{
					// Expects <Settings><DocumentTitle>. Malformed XML or a missing element
					// throws, and the catch keeps ShortName as the title.
					var xDoc = System.Xml.Linq.XDocument.Parse((taskReference as ISettings).XML);
					var strDocTitle = xDoc.Element("Settings").Element("DocumentTitle").Value;
					if (!String.IsNullOrEmpty(strDocTitle))
						strTabTitle = strDocTitle;
				}
				catch
				{
					// Nothing to do if DocumentTitle can't be determined from Settings.XML
				}
			}

			// NOTE: This is where the WinForms hosting happens.
			var winFormsPanel = new System.Windows.Forms.Panel();
			winFormsPanel.Tag = window;
			winFormsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			winFormsPanel.SizeChanged += new EventHandler(panel_SizeChanged);
			// Reading Handle creates the panel's native window, so the content window can be
			// parented to it before the host exists.
			window.SetParent(winFormsPanel.Handle);

			var winFormsHost = new System.Windows.Forms.Integration.WindowsFormsHost();
			winFormsHost.Loaded += new RoutedEventHandler(WindowsFormsHost_Loaded);
			winFormsHost.Child = winFormsPanel;

			var viewModel = new TaskTabViewModel()
			{
				IsWaitingForSettings = waitingForSettings,
				Task = task,
				Window = window,
				HeaderText = strTabTitle,
				Content = winFormsHost
			};

			// nIndex must be within 0..Tabs.Count, or Insert throws.
			ViewModel.Tabs.Insert(nIndex, viewModel);

			// The selection is left alone while the main view model initializes, so restored tabs
			// don't each become selected.
			if (!ViewModel.MainVM.Initializing)
				TaskTabControl.SelectedIndex = nIndex;

			UpdateContentWindowOverlayRegion();
		}

		/// <summary>
		/// Web pages and Crystal reports run as plug-ins in the plug-in host: their tab shows the
		/// plug-in's window, made from the address or report file of the window the task made. A web page
		/// without a home URL of its own takes the layout's default web page as its home; a report
		/// opens on the company that the shell's data store holds; the other windows are kept.
		/// </summary>
		private IContentWindow CreatePluginWindow(IContentWindow window)
		{
			var container = ViewModel.MainVM.Container;
			var webWindow = window as ProxyWebBrowserContentWindow;
			if (webWindow != null)
				return new WebBrowserContentWindow(webWindow.ID, webWindow.URL,
					string.IsNullOrEmpty(webWindow.HomeURL) ? container.Resolve<IConfigurationService>().DefaultWebPage : webWindow.HomeURL);

			var reportWindow = window as CrystalReportViewerWindow;
			if (reportWindow == null)
				return window;

			var shell = container.Resolve<IDesktopServicesManager>();
			Func<string, string> shellData = key => shell.GlobalDataStore.Contains(shell.ID + key) ? (string)shell.GlobalDataStore.GetData(shell.ID + key) : null;
			return new ReportContentWindow(reportWindow.ID, container, shellData("DataFolder"), shellData("UserID"), shellData("Password"),
				reportWindow.ReportFile, shell.CrystalReportsFromContentPaneAllowed);
		}

		public void ShowWindowAt(int nIndex)
		{
			TaskTabControl.SelectedIndex = nIndex;
		}

		private static void OnContentWindowOverlayRegionWidthChanged(DependencyObject control,
			DependencyPropertyChangedEventArgs args)
		{
			var cuc = control as ContentUserControl;
			if (cuc != null)
			{
				cuc.UpdateContentWindowOverlayRegion();
			}
		}

		private void WindowsFormsHost_Loaded(object sender, RoutedEventArgs args)
		{
			var wfh = sender as WindowsFormsHost;
			if (wfh != null)
			{
				// A weak reference is stored so this set does not keep the hosts of closed tabs
				// alive.
				LoadedWindowsFormsHostsHashSet.Add(new WeakReference<WindowsFormsHost>(wfh));
			}
		}

		private void panel_SizeChanged(object sender, EventArgs args)
		{
			var panel = sender as System.Windows.Forms.Panel;
			if (panel != null)
			{
				var icw = panel.Tag as IContentWindow;
				// The window is re-parented and resized to fill the panel on every size change.
				icw.SetParent(panel.Handle);
				icw.PositionWindow(0, 0, panel.Width, panel.Height);
				this.Focus();
				UpdateContentWindowOverlayRegion();
			}
		}



		private bool WasWindowsFormsHostLoaded(WindowsFormsHost wfh)
		{
			WeakReference<WindowsFormsHost> wfhWeakReference =
				LoadedWindowsFormsHostsHashSet.
					Where(r =>
					{
						WindowsFormsHost target = null;
						if (r.TryGetTarget(out target) && target == wfh)
							return true;
						else
							return false;
					})
					.
					FirstOrDefault();

			return (wfhWeakReference != null);
		}
		
		private void UpdateContentWindowOverlayRegion()
		{
			// SelectedIndex is -1 when no tab is selected.
			if (TaskTabControl.SelectedIndex >= 0 && TaskTabControl.SelectedIndex < ViewModel.Tabs.Count)
			{
				var tabVM = ViewModel.Tabs[TaskTabControl.SelectedIndex];
				if (tabVM != null)
				{
					if (tabVM.Content is System.Windows.Forms.Integration.WindowsFormsHost)
					{
						var windowsFormsHost = tabVM.Content as WindowsFormsHost;
						// Only hosts that have raised Loaded are clipped, because the handle and
						// screen position are used below.
						if (WasWindowsFormsHostLoaded(windowsFormsHost))
						{
							var panel = (windowsFormsHost.Child as System.Windows.Forms.Panel);
							var winWindow = new Win32Window(windowsFormsHost.Handle);
							int nWidth = 0;
							// PointToScreen throws when the host is not connected to a
							// presentation source. nWidth then stays 0 and the region is cleared.
							try
							{
								var ptOriginScaledScreen = windowsFormsHost.PointToScreen(new Point(0, 0));
								// Converts the overlay width from WPF units to screen pixels by
								// measuring two screen points. At 150% scaling, a width of 200
								// gives nWidth = 300.
								nWidth = (int)(windowsFormsHost.PointToScreen(new Point(ContentWindowOverlayRegionWidth, 0)).X - ptOriginScaledScreen.X);
							}
							catch
							{
							}
							// A width of zero shows the whole hosted window. Otherwise the region
							// starts nWidth pixels from the left, so WPF overlays drawn over that
							// left strip stay visible above the WinForms content.
							if (nWidth == 0)
								winWindow.ClearWindowRegion();
							else
								winWindow.SetWindowRectangularRegion(nWidth,
				                                                 0,
				                                                 panel.Width,
				                                                 panel.Height);
						}
					}
				}
			}
		}

		#region Added for Bug 4755

		private void EnsureTabSelected(FrameworkElement element)
		{
			// Inside the tab item template, a header's DataContext is its TaskTabViewModel.
			EnsureTabSelected(element.DataContext as TaskTabViewModel);
		}

		private void StartHeaderEditMode(Thumb thumb)
		{
			// Firstly, make sure the right tab header is selected for edit
			EnsureTabSelected(thumb);

			// determine parent grid
			Grid taskTabHeaderGrid = (thumb == null) ? null : thumb.Parent as Grid;

			// Find our embedded control in the header's logical tree
			EditableTabHeaderControl taskTabHeaderControl
				= (taskTabHeaderGrid == null) ? null : LogicalTreeHelper.FindLogicalNode(taskTabHeaderGrid, "EditableTabHeaderControl") as EditableTabHeaderControl;
			// Fire our edit behavior method which sets our component into Edit mode
			if (taskTabHeaderControl != null)
				taskTabHeaderControl.SetEditMode(true);
		}

		private void MenuItem_Click(object sender, RoutedEventArgs args)
		{
			var menuItem = sender as MenuItem;

			var contextMenu = (menuItem == null) ? null : menuItem.Parent as ContextMenu;

			// The Rename menu is attached to the header thumb, so PlacementTarget leads back to
			// the tab being renamed.
			Thumb thumb = (contextMenu == null) ? null : contextMenu.PlacementTarget as Thumb;

			StartHeaderEditMode(thumb);
		}

		private void PART_Thumb_MouseDoubleClick(object sender, MouseButtonEventArgs args)
		{
			Thumb thumb = sender as Thumb;

			StartHeaderEditMode(thumb);
		}

		#endregion

		private void TaskTabControl_SelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			// AddedItems is empty when the selection is cleared, for example after the last tab
			// closes.
			if (args.AddedItems.Count == 0)
				return;

			var vm = args.AddedItems[0] as TaskTabViewModel;

			if (vm == null)
			{
				return;
			}

			vm.ShowWindow();
			this.UpdateContentWindowOverlayRegion();
		}
	
		private void SelectTabDropDownList_ItemSelected(object sender, object oItem)
		{
			var nIndex = ViewModel.Tabs.IndexOf((TaskTabViewModel)oItem);
			if (nIndex != -1)
			{
				// The chosen tab moves to the first position, so it is then shown at index 0.
				ViewModel.MakeTabFirstInCollection(nIndex);
				ShowWindowAt(0);
			}
		}

		private void SelectTabDropDownList_CloseItem(object sender, object oItem)
		{
			var nIndex = ViewModel.Tabs.IndexOf((TaskTabViewModel)oItem);
			if (nIndex != -1)
			{
				// The window is closed before its tab view model is removed.
				ViewModel.Tabs[nIndex].Window.Close();
				ViewModel.RemoveAt(nIndex);
			}
		}

		private bool AreItemsOutOfPhysicalOrder(IEnumerable<DragablzItem> items)
		{
			if (items == null || !items.Any())
				return false;

			List<DragablzItem> itemsList = items.ToList();

			for(int i = 1; i < itemsList.Count(); i++)
			{
				// Items are out of order if any item's LogicalIndex is below its predecessor's.
				// For example, 0,2,1 returns true.
				if (itemsList[i].LogicalIndex < itemsList[i - 1].LogicalIndex)
					return true;
			}

			return false;
		}

		private void TaskTabControl_ItemsReorganized(IEnumerable<DragablzItem> items)
		{
			// Only proceed if items are actually out of order
			if (
				(items != null && items.Any()) &&
				AreItemsOutOfPhysicalOrder(items)
				)
			{
				// save off currently selected view model if any and valid
				const int UNDEFINED = -1;
				// The selected view model is saved first, because Tabs is replaced by a new
				// collection ordered by LogicalIndex and the old index could then point at another
				// tab.
				int currentTabVMIndex = TaskTabControl.SelectedIndex;
				TaskTabViewModel currentTabVM =
					(currentTabVMIndex == UNDEFINED || currentTabVMIndex >= ViewModel.Tabs.Count())
					? null : ViewModel.Tabs[currentTabVMIndex];

				// NOTE: Use LogicalIndex as the definitive (reordered) Index
				ViewModel.Tabs = new ObservableCollection<TaskTabViewModel>(items.OrderBy(item => item.LogicalIndex).Select(item => item.DataContext as TaskTabViewModel));

				// Reset TabablzControl current tab to the currently selected view model if any.
				// Set current tab back to saved current tab after refresh.
				int nCurrentTabIndex = ViewModel.Tabs.IndexOf(currentTabVM);
				if (currentTabVM != null && nCurrentTabIndex >= 0)
					TaskTabControl.SelectedIndex = nCurrentTabIndex;
			}
		}
	}
}
