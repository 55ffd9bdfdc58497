/*
 * Drives the desktop application shell: it registers message handlers when initialized, refuses to
 * close while tasks are running, and answers a provider-folder request from the task registrar.
 * Initialize must run first, since it stores the shell that the close check, the warning text, the
 * window raising and message sending all read. When the shell's drivers-initialization-complete
 * message arrives, the handler loads the desktop configuration and then sends two messages onward.
 * Close removes the registered handlers, and Dispose releases both dispatchers on its first call
 * only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Unity;
using Sage.Configuration;
using Sage.LANRENO.Desktop.Core.Entities;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.Desktop;
using Sage.Diagnostics;
using Sage.Messaging;
using Sage.UI.AppShell;
using Sage.UI.WindowsAPI;
using PathRegistrar = Sage.Configuration.PathRegistrar;

namespace Sage.LANRENO.Desktop.Infrastructure.Services.DesktopServicesManager
{
    public class DesktopDriver : IAppDriver, IMessageTargetDispatcherProvider, IPostMessageReturn, IDisposable
    {
        /// <summary>
        /// Counts Dispose calls; only the call whose Interlocked.Increment returns 1 does the
        /// disposal.
        /// </summary>
        private volatile int _disposeCount;
        private IAppShell _appshell;
        private readonly IConfigurationService _configurationService;
        /// <summary>
        /// Set in Initialize's finally block; until then CanClose returns false.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Dispatcher on the shell's local message board, carrying the two handlers registered in
        /// InitializeMessageHandlers.
        /// </summary>
        private IMessageTargetDispatcher _messageTargetDispatcher;
        /// <summary>
        /// Dispatcher on the broadcast message board; nothing is registered on it here, but Close
        /// unregisters it and Dispose disposes it.
        /// </summary>
        private IMessageTargetDispatcher _globalMessageTargetDispatcher;

        /// <summary>
        /// The service is required because OnAppDriverInitComplete loads the initial desktop
        /// configuration through it, so a null one is rejected at once.
        /// </summary>
        public DesktopDriver(IConfigurationService configService)
        {
            if (configService == null)
            {
                throw new ArgumentNullException("configService");
            }

            _configurationService = configService;
        }

        public IMessageTargetDispatcher MessageTargetDispatcher
        {
            get { return _messageTargetDispatcher; }
        }

        /// <summary>
        /// Write-only: assigning a reply XML string parses it into a response collection and throws
        /// if it holds any error, so setting it acts as a check on a posted message's reply.
        /// </summary>
        public string MessageResponse
        {
            set { new MessageResponseCollection(value).ThrowExceptionIfErrorExists(); }
        }

        /// <summary>
        /// Read from the shell's application info on each access, so it needs the shell stored by
        /// Initialize; it is the caption of each message box shown here.
        /// </summary>
        private string ApplicationName
        {
            get { return (string)_appshell.ApplicationInfo.GetPropertyValue("Name"); }
        }

        private IConfigurationService ConfigurationService
        {
            get { return _configurationService; }
        }

        /// <summary>
        /// Returns false instead of throwing when the shell is null or handler registration fails,
        /// because any exception is caught here.
        /// </summary>
        public bool Initialize(IAppShell appshell)
        {
            var returnValue = true;
            try
            {
                ArgumentValidator.ValidateNonNullReference(appshell, "appshell", "Desktop");

                _appshell = appshell;
                // create the MessageTargetDispatcher by passing in the Application workspace
                InitializeMessageHandlers();
            }
            catch (Exception ex)
            {
                var errLog = ex.Message;
                returnValue = false;
            }
            finally
            {
                _isInitialized = true;
            }
            return returnValue;
        }

        /// <summary>
        /// XML initialization is refused outright; Initialize(IAppShell) is the way to set this
        /// driver up.
        /// </summary>
        public void InitializeFromXml(string xml)
        {
            throw new InvalidOperationException(Strings.XmlInitializationIsNotSupported);
        }

        /// <summary>
        /// Returns true only when initialized and no task is registered as active. Otherwise it
        /// warns the user with the task windows disabled so they cannot be used while the box is
        /// open, then re-enables them and raises the running task's window.
        /// </summary>
        public bool CanClose()
        {
            if (!_isInitialized)
            {
                return false;
            }
            bool canClose = !AreDesktopTasksActive();
            if (!canClose)
            {
                // Disable the non-modal task windows (or their enabled popups)
                // while the error message is shown, then re-enable them.
                ArrayList windows = new ArrayList();
                // Only non-modal task windows are handled; for one already disabled, its enabled
                // popup, if any, is disabled instead. Only windows disabled here are collected, so
                // the loop after the message box re-enables exactly those.
                foreach (ITaskInstance ti in _appshell.ActiveTaskRegistry.RunningTaskInstances())
                {
                    if (!ti.IsModal)
                    {
                        Sage.UI.WindowsAPI.Win32Window win = new Sage.UI.WindowsAPI.Win32Window(ti.WindowHandle);

                        // if not enabled, then must be disabled by a popup that has to be searched out
                        if (win.IsWindowEnabled())
                        {
                            win.EnableWindow(false);
                            windows.Add(win);
                        }
                        else
                        {
                            Sage.UI.WindowsAPI.Win32Window enablePopup = win.GetEnabledPopup();
                            if (!enablePopup.IsNull && enablePopup.IsWindowEnabled())
                            {
                                enablePopup.EnableWindow(false);
                                windows.Add(enablePopup);
                            }
                        }
                    }
                }
                // Blocks until the user dismisses the warning, which lists each distinct running
                // task name.
                MessageBox.Show(BuildActiveTaskErrorMessage(), ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                foreach (Win32Window window in windows)
                {
                    window.EnableWindow(true);
                }
                BringActiveTaskToTop();
            }
            return canClose;
        }

        public void Close()
        {
            UnRegisterMessageHandlers();
        }


        /// <summary>
        /// Handler for the ResolveProviderKey message, registered with a return delegate, so its
        /// string result goes back as the reply. It returns success XML in every case; the provider
        /// folder parameter is added only when the attachment is a key matching a registered task
        /// set, and the first match wins. A non-string attachment fails the cast.
        /// </summary>
        public string GetTaskProviderFolder(string message, object attachment)
        {
            // attachment contains the Key (Component.Assembly) as defined in registeredtasks_extended.xml
            // Return the containing folder for the selected task provider assembly.
            SuccessResponse response = new SuccessResponse();
            if (attachment != null)
            {
                string path = null;
                string key = (string)attachment;
                foreach (ITaskInfoSet taskSet in DesktopRegistrar.TaskRegistrar.GetRegisteredTaskInfo())
                {
                    if (taskSet.Key == key)
                    {
                        // The stored path is passed through PathRegistrar.ResolveUrl, so the
                        // caller gets the resolved form rather than the registered one.
                        path = PathRegistrar.ResolveUrl(taskSet.Path);
                        break;
                    }
                }
                if (path != null)
                {
                    response.ReturnParams.Add(new ReturnParam("ProviderFolder", path, string.Empty));
                }
            }
            return response.Xml;
        }

        /// <summary>
        /// Later calls, even from other threads, do nothing, since only the call that raises the
        /// count to 1 disposes.
        /// </summary>
        public void Dispose()
        {
            if (Interlocked.Increment(ref _disposeCount) == 1)
            {
                // Pass true in because we're not actually in the finalizer.
                Dispose(true);

                // Since Dispose has been called, there's no need for the
                // finalizer to be run.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Lists each running task's long name once, tab-indented and newline-terminated, in
        /// first-seen order; tasks named A, B, A give a tab, A, a newline, a tab, B and a newline.
        /// That text fills the resource format string.
        /// </summary>
        internal string BuildActiveTaskErrorMessage()
        {
            StringBuilder tasksSB = new StringBuilder();

            ITask[] activeTasks = _appshell.ActiveTaskRegistry.RunningTasks;
            var activeTaskList = new List<string>();
            foreach (ITask task in activeTasks)
            {
                if (!activeTaskList.Contains(task.LongName))
                {
                    activeTaskList.Add(task.LongName);
                    tasksSB.AppendFormat(CultureInfo.InvariantCulture, "\t{0}\n", task.LongName);
                }
            }

            return String.Format(CultureInfo.InvariantCulture, Strings.PleaseShutDownTheFollowingActiveTasksFormat, tasksSB.ToString());
        }


        /// <summary>
        /// Disposes both dispatchers when called from Dispose(); with false it does nothing. Each
        /// dispatcher is cast to IDisposable, so its runtime type must implement that interface.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                if (_messageTargetDispatcher != null)
                {
                    ((IDisposable)_messageTargetDispatcher).Dispose();
                }
                if (_globalMessageTargetDispatcher != null)
                {
                    ((IDisposable)_globalMessageTargetDispatcher).Dispose();
                }
            }
        }


        /// <summary>
        /// Writes to the event log under the runtime type name, so a subclass logs under its own
        /// name.
        /// </summary>
        void LogError(string errorMessage)
        {
            EventLogger.WriteMessage(GetType().Name, errorMessage, MessageType.Error);
        }

        private void DisplayError(string errorMessage)
        {
            MessageBox.Show(errorMessage, ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void LogAndDisplayError(string errorMessage)
        {
            LogError(errorMessage);
            DisplayError(errorMessage);
        }

        /// <summary>
        /// Any count above zero in the active task registry blocks closing.
        /// </summary>
        private bool AreDesktopTasksActive()
        {
            return (_appshell.ActiveTaskRegistry.Count > 0);
        }

        /// <summary>
        /// Restores and raises the main window of the first running task instance's process;
        /// CanClose calls it only after active tasks were found.
        /// </summary>
        private void BringActiveTaskToTop()
        {
            TaskInstancesCollection tasks;

            tasks = _appshell.ActiveTaskRegistry.RunningTaskInstances();
            ITaskInstance ti = tasks[0]; // only one task can be running in the Desktop.
            // GetProcessById throws if no process has that id; the process object is disposed at
            // the end of the method.
            Process process = Process.GetProcessById(ti.ProcessId);
            if (!process.HasExited)
            {
                IntPtr mainHandle = IntPtr.Zero;
                try
                {
                    mainHandle = process.MainWindowHandle;
                }
                catch (InvalidOperationException)
                {
                    // if process doesn't have main window, get from XML
                    mainHandle = ti.WindowHandle;
                }
                // A zero handle means no window could be found, so nothing is raised.
                if (mainHandle != IntPtr.Zero)
                {
                    Sage.UI.WindowsAPI.Win32Window win = new Sage.UI.WindowsAPI.Win32Window(mainHandle);
                    // A minimized window is restored first, since bringing it to the top alone
                    // would leave it minimized.
                    if (win.Minimized)
                    {
                        win.ShowWindow(Win32Const.SW_RESTORE);
                    }
                    win.BringWindowToTop();
                }
            }
            process.Dispose();
        }



        /// <summary>
        /// Sends over the local message board and only logs errors in the reply, one log entry per
        /// error response; nothing is shown to the user.
        /// </summary>
        private void SendMessage(string messageID, object attachment)
        {
            IMessageTypeDescriptor messageType = new MessageTypeDescriptor(messageID);
            MessageResponseCollection responses = new MessageResponseCollection(_appshell.LocalMessageBoard.SendMessage(messageType.Xml, attachment));
            if (responses.ErrorCount > 0)
            {
                foreach (ErrorResponse response in responses.Errors)
                {
                    LogError(string.Format(CultureInfo.InvariantCulture, Strings.ErrorOccurredSendingMessageFormat, response.Message));
                }
            }
        }

        /// <summary>
        /// Main driver startup sequence for the Desktop UI. Register any Messages here
        /// </summary>
        private void InitializeMessageHandlers()
        {
            // Failures are logged, shown in a message box and rethrown, so Initialize catches them
            // and returns false.
            try
            {
                // create the MessageTargetDispatcher by passing in the Application workspace
                _messageTargetDispatcher = new MessageTargetDispatcher(_appshell.LocalMessageBoard);
                // Handlers are bound by method name, so renaming OnAppDriverInitComplete or
                // GetTaskProviderFolder breaks the registration; the second is registered with a
                // return so its XML becomes the reply.
                _messageTargetDispatcher.RegisterMessageTargetDelegate(tsAppShellMessages.APP_DRIVERS_INITIALIZATION_COMPLETE, this, "OnAppDriverInitComplete");
                _messageTargetDispatcher.RegisterMessageTargetWithReturnDelegate("ResolveProviderKey", this, "GetTaskProviderFolder");
                _globalMessageTargetDispatcher = new MessageTargetDispatcher(_appshell.BroadcastMessageBoard);
            }
            catch (Exception ex)
            {
                LogAndDisplayError(String.Format(CultureInfo.InvariantCulture, Strings.ErrorOccurredInitializingDesktopMessageHandlersFormat, ex.Message));
                throw ex;
            }
        }

        /// <summary>
        /// Checks each dispatcher for null, since either is unset if Initialize never ran or failed
        /// before creating it.
        /// </summary>
        private void UnRegisterMessageHandlers()
        {
            if (_messageTargetDispatcher != null)
            {
                _messageTargetDispatcher.UnRegisterAll();
            }
            if (_globalMessageTargetDispatcher != null)
            {
                _globalMessageTargetDispatcher.UnRegisterAll();
            }
        }

        // Message Handlers Next


        /// <summary>
        /// OnAppDriverInitComplete
        /// </summary>
        /// <param name="message"></param>
        /// <param name="attachment"></param>
        private void OnAppDriverInitComplete(string message, object attachment)
        {
            // Loading comes first, so the configuration is in place before either message goes
            // out.
            ConfigurationService.LoadInitialDesktopConfiguration();

            // Send message to NavBox States Client to update the Task Folders with the values from the Persisted store.
            SendMessage("MyTasksInitialized", null);
            // Send message to the catalog panel to load the catalog tasks
            SendMessage(tsAppShellMessages.LOAD_CATALOG, null);
        }
    }
}
