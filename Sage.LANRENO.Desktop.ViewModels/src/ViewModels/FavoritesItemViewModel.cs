/*
 * Wraps an ITask as a bindable favorites entry. The constructor copies the task's enabled, visible
 * and tooltip values and subscribes to its change events, so IsEnabled and IsVisible follow the
 * task and raise property changes. DisabledReason gives the tooltip while the task is enabled and
 * otherwise joins the task's disabled reasons, one per line. Execute marks the main window busy
 * while it runs the task. If the entry is disabled before or after the run, it sends the disabled
 * reasons to the main window's error handler.
 */
namespace Sage.LANRENO.Desktop.ViewModels.ViewModels
{
	using System;
	using System.Linq;
	using MvvmInfrastructure.ViewModels;
	using Sage.LANRENO.Desktop.Infrastructure.Utilities;
	using Sage.UI.AppShell;

	public class FavoritesItemViewModel : ViewModelBase
	{
		private MainWindowViewModel mainvm;
		private bool enabled;
		private string tooltip;
		private bool visible = true;

		public FavoritesItemViewModel(MainWindowViewModel mainvm, ITask sourcetask, string name)
		{
			if (mainvm == null)
			{
				throw new ArgumentNullException("mainvm");
			}

			if (sourcetask == null)
			{
				throw new ArgumentNullException("sourcetask");
			}

			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}

			this.mainvm = mainvm;
			this.SourceTask = sourcetask;
			this.enabled = sourcetask.Enabled;
			this.visible = sourcetask.Visible;
			this.tooltip = StringUtilities.StripSolvinorFromToolTip(sourcetask.TypeDescription);
			this.Name = name;

			// The handlers read the sender rather than sourcetask, so a sender that is not an
			// ITask leaves the stored value unchanged.
			sourcetask.EnabledChanged += (t, _) =>
			{
				ITask task = t as ITask;
				if (task != null)
				{
					this.IsEnabled = task.Enabled;
				}
			};

			sourcetask.VisibleChanged += (t, _) =>
			{
				ITask task = t as ITask;
				if (task != null)
				{
					this.IsVisible = task.Visible;
				}
			};
		}
		
		public string Name { get; private set; }
		public bool Selected { get; set; }

		public bool IsEnabled
		{
			get
			{
				return this.enabled;
			}

			private set
			{
				if (value != this.enabled)
				{
					this.enabled = value;
					RaisePropertyChanged("IsEnabled");
				}
			}
		}

		public bool IsVisible
		{
			get
			{
				return this.visible;
			}

			private set
			{
				if (value != this.visible)
				{
					this.visible = value;
					RaisePropertyChanged("IsVisible");
				}
			}
		}

		public string DisabledReason
		{
			get
			{
				ITask task = this.SourceTask;
				if (task == null || task.Enabled)
				{
					return this.Tooltip;
				}

				return string.Join("\n", task.DisabledReasons.Cast<string>().ToArray());
			}
		}

		public ITask SourceTask { get; private set; }

		public string Tooltip
		{
			get
			{
				return this.tooltip;
			}

			private set
			{
				if (value != this.tooltip)
				{
					this.tooltip = StringUtilities.StripSolvinorFromToolTip(value);
					RaisePropertyChanged("Tooltip");
				}
			}
		}

		public void Execute()
		{
			if (this.SourceTask == null)
			{
				return;
			}

			this.mainvm.SetBusy(true);
			try
			{
				Action showFailMessage = () =>
				{
					string errorString = string.Join("\n", this.SourceTask.DisabledReasons.Cast<string>().ToArray());
					this.mainvm.OnError(errorString, Properties.Strings.TaskExecuteFailTitle);
				};

				if (!this.IsEnabled)
				{
					showFailMessage();
					return;
				}

				this.SourceTask.Execute();

				// If EnabledChanged fired during the run with the task disabled, IsEnabled is now
				// false and the failure is reported. Both early returns still clear the busy flag
				// in finally.
				if (!this.IsEnabled)
				{
					showFailMessage();
					return;
				}
			}
			finally
			{
				this.mainvm.SetBusy(false);
			}
		}
	}
}
