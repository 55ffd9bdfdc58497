using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using CrystalDecisions.CrystalReports.Engine;
using Unity;
using Sage.Business.Reporting;
using Sage.Business.Reporting.Entities;
using Sage.Business.Reporting.ViewModels;
using Sage.LANRENO.MvvmInfrastructure.Commands;
using Sage.LANRENO.Shell.Events;
using Sage.LANRENO.Shell.Interfaces;
using Sage.LANRENO.Shell.Interfaces.Services;
using Sage.LANRENO.Shell.Properties;
using Sage.LANRENO.Shell.Services;
using Sage.LANRENO.Shell.Utilities;
using Sage.LANRENO.Shell.ViewModels;
using Sage.GoldInterop;
using Sage.STO.Core.Reporting;
using System.Text.RegularExpressions;
using Sage.Data.CRE;
using System.Windows.Input;
using System.Windows;
using Sage.UI.AppShell;

namespace Sage.LANRENO.Shell
{
  /// <summary>
  /// View Model for the Host Report User Control.
  /// </summary>
  public class HostReportUserControlViewModel : ISettings, INotifyPropertyChanged, IDisposable
  {
    /// <summary>
    /// Constructs the <see cref="HostReportUserControlViewModel"/>.
    /// </summary>
    /// <param name="container"></param>
    public HostReportUserControlViewModel(IUnityContainer container)
    {
      if (container == null)
      {
        throw new ArgumentNullException("container");
      }
      // Resolve throws if no ICrystalReportService is registered, so the failure surfaces at
      // construction.
      CrystalReportService = container.Resolve<ICrystalReportService>();
      LoadCommand = new DelegateCommand<string[]>(Load);
    }

    /// <summary>
    /// Provides the load command for the view that loads the user control to host a report.
    /// </summary>
    public ICommand LoadCommand { get; private set; }

    public ICrystalReportService CrystalReportService { get; private set; }

    /// <summary>
    /// Holds the view.
    /// </summary>
    private IHostReportUserControlViewModelView _view = null;

    // Turns on the logic to raise the OpenRangesWindowEvent.
    private bool _bIsActive = false;

    // Culture config info.
    private CultureInfo _cultureInfo = null;

    // Used for TSX Core calls.
    private bool _bTsxCoreInitialized = false;

    /// <summary>
    /// Provides the command that opens the ranges window.
    /// </summary>
    public ICommand OpenRangesWindowCommand
    {
      get
      {
        // Created on first use and reused, so each new child control receives the same instance.
        if(_cmdOpenRangesWindowCommandCommand == null)
        {
          _cmdOpenRangesWindowCommandCommand = new RelayCommand(
            delegate(object o)
            {
              OpenRangesWindow();
            },
            delegate(object o)
            {
              return IsOpenRangesWindowCommandEnabled;
            }
            );
        }
        return _cmdOpenRangesWindowCommandCommand;
      }
    }

    // Private member variable for the OpenRangesWindow command.
    RelayCommand _cmdOpenRangesWindowCommandCommand = null;

    /// <summary>
    /// Provides the command that refreshes the report.
    /// </summary>
    public ICommand RefreshCommand
    {
      get
      {
        if(_cmdRefreshCommandCommand == null)
        {
          _cmdRefreshCommandCommand = new RelayCommand(
            delegate(object o)
            {
              Refresh();
            },
            delegate(object o)
            {
              return IsRefreshCommandEnabled;
            }
            );
        }
        return _cmdRefreshCommandCommand;
      }
    }

    // Private member variable for the Refresh command.
    RelayCommand _cmdRefreshCommandCommand = null;

    /// <summary>
    /// Gets or sets the view.
    /// </summary>
    public IHostReportUserControlViewModelView View
    {
      get
      {
        return _view;
      }
      set
      {
        if(_view != value)
        {
          _view = value;
          RaisePropertyChanged("View");
        }
      }
    }

    /// <summary>
    /// Destroys the <see cref="HostReportUserControlViewModel"/>.
    /// </summary>
    ~HostReportUserControlViewModel()
    {
      Dispose(false);
    }

    /// <summary>
    /// Gets or sets the child user control used to host the report.
    /// </summary>
    private HostReportChildUserControl ChildUserControl { get; set; }

    /// <summary>
    /// Gets the culture info setup.
    /// </summary>
    private CultureInfo CultureInfo
    {
      get
      {
        if(_cultureInfo == null)
        {
          // Created once from the culture current on first use. Later culture changes are not
          // picked up.
          _cultureInfo = new CultureInfo(CultureInfo.CurrentCulture.LCID);
        }
        return _cultureInfo;
      }
    }

    /// <summary>
    /// Loads the user control without actually loading the report.
    /// </summary>
    private void Load()
    {
      ((HostReportUserControl)View).Dispatcher.BeginInvoke(
        new Action(delegate
        {
          // If user control already exists, then get current UseSQLConnection value.
          if(ChildUserControl != null && ChildUserControl.ReportParametersUserControl1 != null && ChildUserControl.ReportParametersUserControl1.ViewModel != null)
          {
            // The SQL choice is copied out of the old child control before it is replaced. A
            // reload then keeps what the user picked in the parameter panel, not the value given
            // at load time.
            UseSQLConnection = ChildUserControl.ReportParametersUserControl1.ViewModel.UseSQLConnection;
            UseSQLConnectionOptionEnabled = ChildUserControl.ReportParametersUserControl1.ViewModel.UseSQLConnectionEnabled;
          }
          IsReportLoaded = false;
          ChildUserControl = new HostReportChildUserControl(OpenRangesWindowCommand, RefreshCommand);
          ChildUserControl.ReportParametersUserControl1.ViewModel.UseSQLConnection = UseSQLConnection;
          ChildUserControl.ReportParametersUserControl1.ViewModel.UseSQLConnectionEnabled = UseSQLConnectionOptionEnabled;
          ChildUserControl.ReportParametersUserControl1.ViewModel.SettingsChanged += new EventHandler<SettingsChangedEventArguments>(ReportParametersUserControl1_ViewModel_SettingsChanged);
          (View as HostReportUserControl).Content = ChildUserControl;
        }));
    }

    /// <summary>
    /// Loads the user control without actually loading the report.
    /// </summary>
    /// <param name="straArguments"></param>
    private void Load(string[] straArguments)
    {
      DataFolder = straArguments[0];
      UserID = straArguments[1];
      Password = straArguments[2];
      ReportFilename = straArguments[3];
      ReportFileSelectionXml = straArguments[4];
      ReportTableSelectionXml = straArguments[5];
      // Each flag is true only when the argument is exactly "True", the text of true.ToString();
      // "true" or "1" gives false. The array needs at least nine entries in the order read here,
      // or indexing throws.
      CrystalReportsFromContentPaneAllowed = straArguments[6] == true.ToString();
      UseSQLConnection = straArguments[7] == true.ToString();
      UseSQLConnectionOptionEnabled = straArguments[8] == true.ToString();
      Load();
    }

    /// <summary>
    /// Gets letterhead preferences.
    /// </summary>
    private void GetLetterheadPreferences()
    {
      EnsureTSXCoreInitialized();
      LetterHeadType = tsxCore.GetPreference(tsxCore.PrefLocation.tsxPrefLocationMachine, XPref.XPREF_TSPREF, XPref.XPREF_LETTERHEAD_STYLE);
      LetterHeadPath = tsxCore.GetPreference(tsxCore.PrefLocation.tsxPrefLocationMachine, XPref.XPREF_TSPREF, XPref.XPREF_LETTERHEAD_PATH);
    }

    /// <summary>
    /// Gets or sets whether crystal reports are allowed to be opened from the content pane.
    /// </summary>
    private bool CrystalReportsFromContentPaneAllowed { get; set; }

    /// <summary>
    /// Gets or sets the letterhead type.
    /// </summary>
    private string LetterHeadType { get; set; }

    /// <summary>
    /// Gets or sets the letterhead path.
    /// </summary>
    private string LetterHeadPath { get; set; }

    /// <summary>
    /// Ensures the TSXCore has been initialized.
    /// This MUST be called before any TSXCore calls are made.
    /// </summary>
    private void EnsureTSXCoreInitialized()
    {
      // Initialization happens once per instance, with the credentials current at that moment.
      // Later Load calls do not repeat it.
      if(!_bTsxCoreInitialized)
      {
        tsxCore.Initialize(DataFolder, UserID, Password);
        _bTsxCoreInitialized = true;
      }
    }

    /// <summary>
    /// Gets whether the database connection has been initialized.
    /// </summary>
    private bool DatabaseConnectionInitialized { get; set; }

    /// <summary>
    /// Ensures the database connection has been initialized.
    /// This MUST be called before any database calls are made.
    /// </summary>
    private void EnsureDatabaseConnectionInitialized()
    {
      if (!DatabaseConnectionInitialized)
      {
        // The accounting connection info needs tsxCore initialized first.
        EnsureTSXCoreInitialized();
        CurrentConnectionInfo.SetAccountingInfo(new AccountingConnectionInfo(DataFolder, UserID, Password));
        DatabaseConnectionInitialized = true;
      }
    }

    /// <summary>
    /// Ensures that the TSRanges parameters have values.
    /// If they have no values then current empty values are added.  See 1534 - Trial Balance, EU tax rate report give an error.
    /// </summary>
    private void EnsureTSRangeParametersHaveValues()
    {
      // TSRange parameters with no values need a current empty value setup to avoid them generating errors when attempting to reinstantiate them when showing table location logons.
      foreach(ParameterFieldDefinition pf in BusinessReport.Document.DataDefinition.ParameterFields)
      {
        // The "tsRange(" prefix is matched case-sensitively. Parameters that already have current
        // values are left alone.
        if(pf.Name.StartsWith("tsRange(") && pf.CurrentValues.Count == 0)
        {
          pf.CurrentValues.AddValue("");
          pf.ApplyCurrentValues(pf.CurrentValues);
        }
      }
    }

    /// <summary>
    /// Loads a report.
    /// </summary>
    /// <param name="bRunReport"></param>
    /// <param name="state"></param>
    public void LoadReport(bool bRunReport, SavedReportParameterState state)
    {
      ((HostReportUserControl)View).Dispatcher.BeginInvoke(
        new Action(delegate
        {
          // Runs on the view's dispatcher, queued behind any earlier Load, so ChildUserControl is
          // already the new one. View must be a HostReportUserControl for the cast. Any exception
          // stops the remaining steps and only shows a message box.
          try
          {
            // If run report is requested, ensure it is allowed.
            if(bRunReport && !CrystalReportsFromContentPaneAllowed)
            {
              // Running is refused, but the report is still loaded without running so its
              // parameters stay editable. The nested call passes false, so this branch cannot
              // repeat.
              if (View != null)
                View.ShowError(Resources.CrystalReportAccessNotAllowed, Resources.CrystalReportsErrorTitle);
              Load();
              LoadReport(false, state);
              return;
            }
            // Load new report.
            BusinessReport = new Report();
            BusinessReport.Load(ReportFilename);
            BusinessReport.Configure(DataFolder, UserID, Password, false, UseSQLConnection, false, false);
            ChildUserControl.ReportUserControl1.ReportDocument = BusinessReport.Document;
            IsReportLoaded = true;
            // Process ranges.
            if(bRunReport && !ProcessUserFileSelection(BusinessReport))
            {
              Load();
              LoadReport(false, state);
              return;
            }
            // Got to be successful (user selected all file/table selections).
            ParameterVisibility = Visibility.Visible;
            // Restore last saved state.
            if(state != null)
            {
              state.RestoreParameterValues(ChildUserControl.ReportUserControl1.Report);
            }
            // Run the report.
            if(bRunReport)
            {
              IFormulaFieldDefinition ifd = ChildUserControl.ReportUserControl1.Report.GetFormulaFieldDefinition("tsLetterhead");
              // The formula text keeps its quotes and may end with a line break. "Y" in quotes,
              // with or without a trailing CR LF, becomes Y. Any other value skips the letterhead.
              if(ifd != null && ifd.Text.TrimStart('"').TrimEnd('"', '\r', '\n') == "Y")
              {
                // Get letterhead information.
                GetLetterheadPreferences();
                // Set selected letterhead information.
                ChildUserControl.ReportUserControl1.Report.SelectedLetterheadType = ConvertToLetterheadType(LetterHeadType);
                // If selected letterhead type is custom, initialize selected letter head information.
                if(ChildUserControl.ReportUserControl1.Report.SelectedLetterheadType == LetterheadType.Custom)
                {
                  ChildUserControl.ReportUserControl1.Report.CustomLetterheadImageFilename = LetterHeadPath;
                  ChildUserControl.ReportUserControl1.Report.InsertCustomLetterhead();
                }
              }
              // Runs before SetReportSource so that empty tsRange parameters already have a
              // current value.
              EnsureTSRangeParametersHaveValues();
              ChildUserControl.ReportUserControl1.SetReportSource();
            }
            // Update model properties.
            UpdateParameters();
            // Invalidate command enabled states.
            CommandManager.InvalidateRequerySuggested();
          }
          catch(Exception ex)
          {
            var error = string.Format("Encountered error loading report:  {0}", ex.Message);
            MessageBox.Show(error);
          }
        }));
    }

    private LetterheadType ConvertToLetterheadType(string strLetterheadType)
    {
      // Only "1", "2" and "3" are accepted. Anything else, including null or an empty preference,
      // throws.
      switch (strLetterheadType)
      {
        case "1":
          return LetterheadType.None;
        case "2":
          return LetterheadType.Stationary;
        case "3":
          return LetterheadType.Custom;
        default:
          throw new Exception("Invalid letterhead type specified.");
      }
    }

    /// <summary>
    /// Processes the user file selection.
    /// </summary>
    /// <param name="crystalReportWrapper"></param>
    /// <param name="reportFileSelectionInfo"></param>
    /// <returns></returns>
    internal bool ProcessUserFileSelection(ICrystalReportWrapper crystalReportWrapper, ReportFileSelectionInfo reportFileSelectionInfo)
    {
      // Returns false as soon as the user cancels or a data file cannot be validated or set. True
      // means every selection was resolved. With no View, nothing is checked or asked, and the
      // result is true.
      if (crystalReportWrapper == null)
      {
        throw new ArgumentNullException("crystalReportWrapper");
      }
      if (reportFileSelectionInfo == null)
      {
        throw new ArgumentNullException("reportFileSelectionInfo");
      }

      // Look for files specified in the report.  If not found any report becomes their responsibility after this is done.
      foreach (ReportFileSelection fs in reportFileSelectionInfo.List)
      {
        if (View != null)
        {
          // The first pass only validates fixed selections, those with no prompt and exactly one
          // file, so a missing file is reported before the user is asked anything. These
          // selections are never given a new table location afterwards.
          if (!fs.AskName && fs.FileSelectionList.Count == 1)
          {
            try
            {
              // See if the file/table is available.
              Mouse.OverrideCursor = Cursors.Wait;
              var filename = Path.ChangeExtension(fs.FileSelectionList[0].FileName, fs.FileExtension);
              CrystalReportService.ValidateFileForReport(fs.FileLocation, filename, null, UserID, Password);
            }
            // If not found we ask the user for new information.
            catch (Exception ex)
            {
              View.ShowFileError(ex.Message, Resources.DataFile);
              return false;
            }
            finally
            {
              Mouse.OverrideCursor = null;
            }
          }
        }
      }
      // The second pass prompts for each selection that asks for a name or offers several files,
      // then points the report at the chosen one.
      foreach (ReportFileSelection fs in reportFileSelectionInfo.List)
      {
        if (View != null)
        {
          if (fs.AskName)
          {
            // A ReportTitle of "Trial Balance" becomes "Trial Balance - " once BuildTitle adds its
            // space.
            var titleReportName = BuildTitle(reportFileSelectionInfo.ReportTitle + " -");

            var fileType = this.ToTitleCase(fs.FileType.ToLower());
            var filter = BuildFilter(fs, fileType);

            string filename = string.Empty;
            // Multi table mode picks a code from a list instead of browsing for a file.
            if (reportFileSelectionInfo.TableMode == ReportTableSelectionMode.Multi)
            {
              var question = BuildQuestion(fs.ApplicationAbbreviation, fileType);
              var list = new List<string>();
              fs.FileSelectionList.ForEach(fn => list.Add(ToTitleCase(fn.FileName)));
              filename = View.AskForFileCode(titleReportName, question, list);
              // Path.ChangeExtension returns null for null and leaves an empty string empty, so a
              // cancelled choice still reaches the check below. "Accounts" with extension "acm"
              // becomes "Accounts.acm".
              filename = Path.ChangeExtension(filename, fs.FileExtension);
            }
            else
            {
              filename = View.AskForFileName(titleReportName, fs.FileLocation, filter, fs.FileSelectionList, UserID, Password);
            }

            // If cancel is pressed we stop the process.
            if (string.IsNullOrEmpty(filename))
            {
              return false;
            }

            // Try to set it.  If not found we ask the user for the file.  If they say no we stop the process.
            if (!SetTableLocation(crystalReportWrapper, fs.FileLocation, filename, fs.FileExtension.ToUpper()))
            {
              return false;
            }
          }
          else if (fs.FileSelectionList.Count > 1)
          {
            var fileType = this.ToTitleCase(fs.FileType.ToLower());
            var titleReportName = BuildTitle(fileType);
            var question = BuildQuestion(fs.ApplicationAbbreviation, fileType);

            var list = new List<string>();
            fs.FileSelectionList.ForEach(fn => list.Add(ToTitleCase(fn.FileName)));
            var filename = View.AskForFileCode(titleReportName, question, list);

            // If cancel is pressed we stop the process.
            if (string.IsNullOrEmpty(filename))
            {
              return false;
            }

            filename = Path.ChangeExtension(filename, fs.FileExtension);

            // Try to set it.  If not found we ask the user for the file.  If they say no we stop the process.
            if (!SetTableLocation(crystalReportWrapper, fs.FileLocation, filename, fs.FileExtension.ToUpper()))
            {
              return false;
            }
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Processes the user file selection for the report.
    /// </summary>
    private bool ProcessUserFileSelection(Report crystalReport)
    {
      if (crystalReport == null)
      {
        throw new ArgumentNullException("crystalReport");
      }
      var reportWrapper = new CrystalReportWrapper(crystalReport);
      ReportFileSelectionInfo r;
      if(UseSQLConnection)
      {
        // A SQL connection uses the table selection XML, and DAT files use the file selection XML.
        r = ReportFileSelectionInfo.FromXml(ReportTableSelectionXml);
      }
      else
      {
        r = ReportFileSelectionInfo.FromXml(ReportFileSelectionXml);
      }
      return ProcessUserFileSelection(reportWrapper, r);
    }

    /// <summary>
    /// Sets the location of the table.
    /// This round about trip is done so the logon prompt from crystal reports doesn't come up.
    /// </summary>
    /// <param name="crystalReportWrapper"></param>
    /// <param name="fileLocation"></param>
    /// <param name="fileName"></param>
    /// <param name="fileExtension"></param>
    /// <returns></returns>
    private bool SetTableLocation(ICrystalReportWrapper crystalReportWrapper, string fileLocation, string fileName, string fileExtension)
    {
      if (crystalReportWrapper == null)
      {
        throw new ArgumentNullException("crystalReportWrapper");
      }

      if (string.IsNullOrEmpty(fileLocation))
      {
        throw new ArgumentNullException("fileLocation");
      }

      if (string.IsNullOrEmpty(fileName))
      {
        throw new ArgumentNullException("fileName");
      }

      if (string.IsNullOrEmpty(fileExtension))
      {
        throw new ArgumentNullException("fileExtension");
      }

      try
      {
        // See if the file/table is available.
        Mouse.OverrideCursor = Cursors.Wait;
        // Only the file name part is used: "Data\Accounts.acm" gives "Accounts.acm".
        var dataFileName = Path.GetFileName(fileName);
        // With a SQL connection, both the check and the table location get empty credentials.
        // Otherwise they get the signed-in user's.
        string reportUserID = UseSQLConnection ? string.Empty : UserID;
        string reportPassword = UseSQLConnection ? string.Empty : Password;
        // The file is validated before the table location is changed. A missing file therefore
        // ends in the error dialog, and the location stays as it was.
        CrystalReportService.ValidateFileForReport(fileLocation, dataFileName, null, reportUserID, reportPassword);
        crystalReportWrapper.SetTableLocation(fileExtension.ToUpper(), dataFileName, reportUserID, reportPassword);
      }
      // If not found we ask the user for new information.
      catch (Exception ex)
      {
        // Callers only reach this with View set.
        View.ShowFileError(ex.Message, Resources.DataFile);
        return false;
      }
      finally
      {
        Mouse.OverrideCursor = null;
      }
      return true;
    }

    /// <summary>
    /// Converts the string to title case.
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    private string ToTitleCase(string text)
    {
      // TextInfo.ToTitleCase leaves words that are entirely upper case as they are, so the text is
      // lowered first. "GENERAL LEDGER" becomes "General Ledger".
      return CultureInfo.TextInfo.ToTitleCase(text.ToLower());
    }

    /// <summary>
    /// Builds the title.
    /// Ex. Accounting - $filename Selection...
    /// </summary>
    /// <param name="reportName"></param>
    /// <returns></returns>
    private string BuildTitle(string reportName)
    {
      // A space is appended to the name before it goes into the template.
      return string.Format(Resources.TitleTemplate, reportName + " ");
    }

    /// <summary>
    /// Builds the filter.
    /// Ex. Accounting Accounts (*.acm)|*.acm
    /// If FileSelectionList has only one selection of type file it will be:  Ex. tsAccounting.uacm.dat
    /// </summary>
    /// <param name="fs"></param>
    /// <param name="fileType"></param>
    /// <returns></returns>
    private string BuildFilter(ReportFileSelection fs, string fileType)
    {
      var abbreviation = fs.ApplicationAbbreviation;
      var extension = fs.FileExtension.ToUpper();
      var list = string.Empty;
      // The file name, with a trailing space, goes into the filter only when there is exactly one
      // selection. Otherwise that slot is empty.
      if (fs.FileSelectionList.Count == 1)
      {
        list = fs.FileSelectionList[0].FileName + " ";
      }
      return string.Format(Resources.FilterTemplate, abbreviation, list, fileType, extension.ToUpper());
    }

    /// <summary>
    /// Builds the question.
    /// Ex. Select your Accounting Accounts file:
    /// </summary>
    /// <param name="applicationAbbreviation"></param>
    /// <param name="fileType"></param>
    /// <returns></returns>
    private string BuildQuestion(string applicationAbbreviation, string fileType)
    {
      return string.Format(Resources.QuestionTemplate, applicationAbbreviation, fileType);
    }

    private void ReportParametersUserControl1_ViewModel_SettingsChanged(object sender, SettingsChangedEventArguments args)
    {
      // Forward on up the line so housing host can trap it.
      SettingsChanged?.Invoke(this, args);
    }

    /// <summary>
    /// Prompts user for tsRange parameter setting, It may use the lookup criteria to determined the source filename.
    /// </summary>
    /// <param name="listReportFileSelections">Source filename sets to check for.</param>
    /// <param name="dictFilenameExtensionToSourceDictionary">Returns custom lookup dictionary.</param>
    /// <param name="bUseSQLConnection">Whether to use SQL or DAT connection.</param>
    /// <returns></returns>
    private bool PromptForTSRangeSelectionSources(List<ReportFileSelection> listReportFileSelections, Dictionary<string, Tuple<String, String>> dictFilenameExtensionToSourceDictionary, bool bUseSQLConnection)
    {
      if (listReportFileSelections == null)
      {
        throw new ArgumentNullException("listReportFileSelections");
      }
      if (dictFilenameExtensionToSourceDictionary == null)
      {
        throw new ArgumentNullException("dictFilenameExtensionToSourceDictionary");
      }

      // Cleared first, so no entry from a previous call survives. Keys are upper-case extensions,
      // and a later selection with the same extension overwrites an earlier one. Entries added
      // before a cancel remain.
      dictFilenameExtensionToSourceDictionary.Clear();

      if (View != null)
      {
        foreach (ReportFileSelection fs in listReportFileSelections)
        {
          string strSourceFilename = "";

          // One that will require user to select file to lookup from.
          if (fs.AskName)
          {
            string fileType = ToTitleCase(fs.FileType.ToLower());
            string strTitle = Sage.LANRENO.Shell.Properties.Resources.RangeDataSourcePromptTitle;
            var filter = BuildFilter(fs, fileType);
            // Here the connection type, not the table mode, decides between a code list and a file
            // dialog.
            if (bUseSQLConnection)
            {
              var question = BuildQuestion(fs.ApplicationAbbreviation, fileType);
              var list = new List<string>();
              fs.FileSelectionList.ForEach(fn => list.Add(ToTitleCase(fn.FileName)));
              strSourceFilename = View.AskForFileCode(strTitle, question, list);
              strSourceFilename = Path.ChangeExtension(strSourceFilename, fs.FileExtension);
            }
            else
            {
              strSourceFilename = View.AskForFileName(strTitle, fs.FileLocation, filter, fs.FileSelectionList, UserID, Password);
            }
            
            if (string.IsNullOrEmpty(strSourceFilename))
            {
              // User cancelled, exit the function with failure.
              return false;
            }
          }
          // One already resolved.
          else
          {
            // An empty list ends the whole search with false.
            if (fs.FileSelectionList.Count == 0)
            {
              // At design time, no source selection filenames defined so don't have enough info to continue, exit the function with failure.
              return false;
            }
            else if (fs.FileSelectionList.Count == 1)
            {
              strSourceFilename = Path.ChangeExtension(fs.FileSelectionList[0].FileName, fs.FileExtension);
            }
            else if (fs.FileSelectionList.Count > 1)
            {
              string fileType = ToTitleCase(fs.FileType.ToLower());
              string strTitle = Sage.LANRENO.Shell.Properties.Resources.RangeDataSourcePromptTitle;
              var question = BuildQuestion(fs.ApplicationAbbreviation, fileType);
              var list = new List<string>();
              fs.FileSelectionList.ForEach(fn => list.Add(ToTitleCase(fn.FileName)));
              var code = View.AskForFileCode(strTitle, question, list);
              if (string.IsNullOrEmpty(code))
              {
                return false;
              }
              else
              {
                code = Path.ChangeExtension(code, fs.FileExtension);
                strSourceFilename = code;
              }
            }
          }

          // Add pair sourceFilename/lookupFilename to lookup dictionary.
          dictFilenameExtensionToSourceDictionary[fs.FileExtension.ToUpper()] = new Tuple<string, string>(fs.FileLocation, strSourceFilename);
        }
      }

      return true;
    }

    /// <summary>
    /// Generator function, that feeds tsRange parameter window table lookup id and description data.
    /// </summary>
    /// <param name="strDirectory">Directory with file.</param>
    /// <param name="strFilename">Data file name.</param>
    /// <param name="shTableID">File/Table ID for TSXCore call lookup selection, see Sage.GoldInterop.tsxCore.TSX_FID.</param>
    /// <param name="strIDFieldName">Key ID text to use as lookup selection, see TSX_*_FIELD.TSX_*_ACCTNO constants.</param>
    /// <param name="shKeyNumber"></param>
    /// <param name="strDescriptionFieldName">Description text to use as lookup selection, see TSX_*_FIELD.TSX_*_ACCTDESCR constants.</param>
    /// <returns></returns>
    private IEnumerable<List<string>> GetRangeSelections(string strDirectory, string strFilename, short shTableID, string strIDFieldName, short shKeyNumber, string strDescriptionFieldName)
    {
      // Each row should hold the ID at index 0 and the description at index 1, the order of the
      // field list passed below. OpenRangesWindow reads the rows that way.
      List<List<string>> listReturnValue = new List<List<string>>();

      if (UseSQLConnection)
      {
        ReportFactory rf = new ReportFactory();
        IReport report = rf.CreateReport();

        string strUserName = "";
        string strPassword = "";

        // Splits at the first dot: "accts.acm" gives ACCTS and ACM, and "a.b.c" gives A and B.C. A
        // name without a dot, or missing SQL connection information, returns an empty list.
        Match m = Regex.Match(strFilename, @"^([^.]+)\.(.+)$");

        if( m.Success )
        {
          if (report.GetSQLConnectionInformation(strDirectory, ref strUserName, ref strPassword))
          {
            // Get file/extension combonation.
            string strFilenamePrefix = m.Groups[1].Value.ToUpper();
            string strFilenameExtension = m.Groups[2].Value.ToUpper();

            // Read data.
            Sage.BISQL.Reporting.ReadTableRowData(strUserName, strPassword, strFilenamePrefix, strFilenameExtension, shTableID, new List<string> { strIDFieldName, strDescriptionFieldName }, listReturnValue);
          }
        }
      }
      else
      {
        // Using DAT files.
        string f = Path.Combine(strDirectory, strFilename);
        Sage.GoldInterop.tsxCore.ReadTableRowData(f, shTableID, shKeyNumber, new List<string> { strIDFieldName, strDescriptionFieldName }, listReturnValue);
      }      

      return listReturnValue;
    }

    /// <summary>
    /// Opens the ranges window.
    /// </summary>
    private void OpenRangesWindow()
    {
      // If no report exists or no tsRange parameters are defined, return.
      if (IsReportLoaded && Parameters.Where(p => p.IsTSRange).Any())
      {
        // Set the UseSQLConnection based on what's configured in the HostReportChildUserControl param drop downs.
        UseSQLConnection = ChildUserControl.ReportParametersUserControl1.ViewModel.UseSQLConnection;

        // Get tsRange source filenames.
        EnsureDatabaseConnectionInitialized();
        var listReportFileSelections = CrystalReportService.GetTSRangeSourceSelectionInformation(BusinessReport, UserID, Password, UseSQLConnection);

        // Prompt for range source selections.
        Dictionary<string, Tuple<String, String>> dictFilenameExtensionToSourceDictionary = new Dictionary<string, Tuple<String, String>>();
        // The result is not checked. After a cancel, parameters whose source was already collected
        // still open, and the rest are skipped at the ContainsKey test.
        PromptForTSRangeSelectionSources(listReportFileSelections, dictFilenameExtensionToSourceDictionary, UseSQLConnection);

        // Open the tsRanges window as long as the sources were found.
        foreach (var p in Parameters)
        {
          string strParameterFormulaName = "";
          if (p.GetTSRangeLookupCriteriaFormulaName(ref strParameterFormulaName))
          {
            // Get the formula text from the report.
            string strFormulaText = BusinessReport.Formulas.GetFormulaText(strParameterFormulaName);

            // Retrieve lookup criteria values.
            string strFilenameExtension = "";
            int nFileID = 0;
            string strIDFieldName = "";
            int nKeyNumber = 0;
            string strDescriptionField = "";
            if (TSRangeParameterInfo.GetTSRangeLookupCriteria(strFormulaText, ref strFilenameExtension, ref nFileID, ref strIDFieldName, ref nKeyNumber, ref strDescriptionField))
            {
              // Using keynumber 0 for TSX calls.
              nKeyNumber = 0;

              // View event to pass on to form window.
              var eventOpenRangesWindow = OpenRangesWindowEvent;

              // If there are source files specified in both the report tsRange lookup criteria and the grid control...
              if (dictFilenameExtensionToSourceDictionary.ContainsKey(strFilenameExtension.ToUpper()))
              {
                Tuple<String, String> sourcePair = dictFilenameExtensionToSourceDictionary[strFilenameExtension.ToUpper()];
                string strSourceDirectory = sourcePair.Item1;      // Path to directory with source.
                string strSourceFilename = sourcePair.Item2;       // Filename of source.

                // Prepare eventOpenRangesWindow event args to send to be used when building lookup window.
                var args = new OpenRangesWindowEventArguments()
                {
                  ParameterFieldName = p.ParameterFieldName,
                  PromptText = p.PromptText.Replace(TSRangeParameterInfo.TSRangeParameterNamePrefix, ""),
                  AvailableSelections = GetRangeSelections(strSourceDirectory, strSourceFilename, (short)nFileID, strIDFieldName, (short)nKeyNumber, strDescriptionField).Select(s => new SelectionItem() { ID = s[0], Description = s[1] }),
                  // We need to send back the collection as it may become out of sync.
                  SelectedItemValues = p.Values
                };
                eventOpenRangesWindow?.Invoke(this, args);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Refreshes / reloads the report using the last saved state.
    /// </summary>
    private void Refresh()
    {
      // The saved state is taken now, from the child control that Load is about to replace,
      // because Load only queues its work on the dispatcher. LoadReport is queued after it, so it
      // runs against the new child control. With no report, the state is null and nothing is
      // restored.
      var state = Report == null ? null : new SavedReportParameterState(Report);
      Load();
      LoadReport(true, state);
    }

    /// <summary>
    /// Sets parameter values.
    /// Used for external sources such as the opening of the ranges window.
    /// </summary>
    /// <param name="strParameterFieldName"></param>
    /// <param name="listValues"></param>
    public void SetParameterValues(string strParameterFieldName, IEnumerable<string> listValues)
    {
      // Only the first parameter with that name is used. An unknown name or a non-range parameter
      // is ignored.
      var parameter = Parameters.Where(p => p.ParameterFieldName == strParameterFieldName).FirstOrDefault();
      if( parameter != null)
      {
        // Only set the values if it's a tsRange parameter.
        if (parameter.IsTSRange)
        {
          parameter.Values = listValues;
        }
      }
    }

    /// <summary>
    /// Restores the parameter values from the report.
    /// Used when trying to restore the state after a refresh occurs or when the report is reloaded (new report or RangeObject.LoadSavedReport called).
    /// </summary>
    private void UpdateParameters()
    {
      // A new collection is built each time, so the Parameters setter always raises its change
      // notification.
      var list = new ObservableCollection<ParameterFieldViewModel>();
      if (Report != null)
      {
        foreach (var pf in Report.ParameterFieldDefinitions)
        {
          var p = new ParameterFieldViewModel(pf);
          // Only parameters with an empty ReportName that are in use or allow multiple values are
          // listed.
          if (p.ReportName == "" && (p.InUse || p.EnableAllowMultipleValue))
          {
            list.Add(p);
          }
        }
      }
      Parameters = list;
      ChildUserControl.ReportParametersUserControl1.ViewModel.Parameters = Parameters;
      ChildUserControl.ReportParametersUserControl1.ViewModel.IsUsable = true;
    }

    /// <summary>
    /// Gets the report from the child user control (for convenience).
    /// </summary>
    private IReport Report
    {
      get
      {
        return ChildUserControl == null || ChildUserControl.ReportUserControl1 == null ? null : ChildUserControl.ReportUserControl1.Report;
      }
    }

    /// <summary>
    /// Gets or sets the scoped business report.
    /// </summary>
    private Report BusinessReport
    {
      get
      {
        return _rptBusinessReport;
      }
      set
      {
        if (_rptBusinessReport != null)
        {
          _rptBusinessReport.Dispose();
        }
        _rptBusinessReport = value;
      }
    }
    // Scoped value for the property member.
    private Report _rptBusinessReport = null;

    /// <summary>
    /// Gets or sets the parameter fields.
    /// </summary>
    public ObservableCollection<ParameterFieldViewModel> Parameters
    {
      get
      {
        return _listParameters;
      }
      set
      {
        if (value != _listParameters)
        {
          _listParameters = value;
          RaisePropertyChanged("Parameters");
        }
      }
    }
    // Scoped value for the property member.
    private ObservableCollection<ParameterFieldViewModel> _listParameters = null;

    /// <summary>
    /// Gets or sets whether the report is loaded.
    /// </summary>
    public bool IsReportLoaded
    {
      get
      {
        return _bIsReportLoaded;
      }
      set
      {
        if (value != _bIsReportLoaded)
        {
          _bIsReportLoaded = value;
          RaisePropertyChanged("IsReportLoaded");
          RaisePropertyChanged("Parameters");
          RaisePropertyChanged("IsRefreshCommandEnabled");
        }
      }
    }
    // Scoped value for the property member.
    private bool _bIsReportLoaded = false;

    /// <summary>
    /// Gets or sets the parameter visibility.
    /// </summary>
    public Visibility ParameterVisibility
    {
      get
      {
        return _eParameterVisibility;
      }
      set
      {
        if (value != _eParameterVisibility)
        {
          _eParameterVisibility = value;
          RaisePropertyChanged("ParameterVisibility");
        }
      }
    }
    // Scoped value for the property member.
    private Visibility _eParameterVisibility = Visibility.Collapsed;

    /// <summary>
    /// Gets whether the open ranges window command is enabled.
    /// </summary>
    public bool IsOpenRangesWindowCommandEnabled
    {
      get
      {
        return IsUsable && Parameters != null && Parameters.Where(p => p.IsTSRange).Any();
      }
    }

    /// <summary>
    /// Gets whether the refresh command is enabled.
    /// This goes to true as soon the first parameter is selected.
    /// </summary>
    public bool IsRefreshCommandEnabled
    {
      get
      {
        // A report with no parameter definitions can always be refreshed. Otherwise every listed
        // parameter must be free of errors.
        return Report != null && IsReportLoaded && Report.ParameterFieldDefinitions != null && (Report.ParameterFieldDefinitions.Count() == 0 || (Parameters != null && !Parameters.Where(p => p.HasErrors).Any()));
      }
    }

    /// <summary>
    /// Sets the usable condition.
    /// Used for turning off the child controls under certain conditions.
    /// </summary>
    public bool IsUsable
    {
      get
      {
        if (ChildUserControl == null || ChildUserControl.ReportParametersUserControl1 == null || ChildUserControl.ReportParametersUserControl1.ViewModel == null)
          return false;
        return ChildUserControl.ReportParametersUserControl1.ViewModel.IsUsable;
      }
      set
      {
        if (ChildUserControl != null && ChildUserControl.ReportParametersUserControl1 != null && ChildUserControl.ReportParametersUserControl1.ViewModel != null)
        {
          ChildUserControl.ReportParametersUserControl1.ViewModel.IsUsable = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets whether the user control is active (turns on the processing of the OpenRangesWindowEvent event).
    /// </summary>
    public bool IsActive
    {
      get
      {
        return _bIsActive;
      }
      set
      {
        if (value != _bIsActive)
        {
          // Only a change to true reloads, and it loads without running. LoadReport is queued on
          // the dispatcher, so it runs after _bIsActive is set. The child gets the value on every
          // set, even when unchanged.
          if (value == true)
          {
            LoadReport(false, null);
          }
          _bIsActive = value;
        }
        if (ChildUserControl != null && ChildUserControl.ReportParametersUserControl1 != null && ChildUserControl.ReportParametersUserControl1.ViewModel != null)
        {
          ChildUserControl.ReportParametersUserControl1.ViewModel.IsActive = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets the document title.
    /// </summary>
    public string DocumentTitle
    {
      get
      {
        if (ChildUserControl == null || ChildUserControl.ReportParametersUserControl1 == null || ChildUserControl.ReportParametersUserControl1.ViewModel == null)
          return "";
        return ChildUserControl.ReportParametersUserControl1.ViewModel.DocumentTitle;
      }
      set
      {
        if (ChildUserControl != null && ChildUserControl.ReportParametersUserControl1 != null && ChildUserControl.ReportParametersUserControl1.ViewModel != null)
        {
          ChildUserControl.ReportParametersUserControl1.ViewModel.DocumentTitle = value;
        }
      }
    }

    /// <summary>
    /// Gets the XML for the parameters.
    /// </summary>
    public string XML
    {
      get
      {
        // Returns null when there is no child parameter view model, whereas DocumentTitle returns
        // an empty string.
        if (ChildUserControl == null || ChildUserControl.ReportParametersUserControl1 == null || ChildUserControl.ReportParametersUserControl1.ViewModel == null)
          return null;
        return ChildUserControl.ReportParametersUserControl1.ViewModel.XML;
      }
      set
      {
        if (ChildUserControl != null && ChildUserControl.ReportParametersUserControl1 != null && ChildUserControl.ReportParametersUserControl1.ViewModel != null)
          ChildUserControl.ReportParametersUserControl1.ViewModel.XML = value;
      }
    }

    /// <summary>
    /// Gets or sets the data folder.
    /// </summary>
    private string DataFolder { get; set; }

    /// <summary>
    /// Gets or sets the user id.
    /// </summary>
    private string UserID { get; set; }

    /// <summary>
    /// Gets or sets the password.
    /// </summary>
    private string Password { get; set; }

    /// <summary>
    /// Gets or sets the report filename.
    /// </summary>
    private string ReportFilename { get; set; }

    /// <summary>
    /// Gets or sets the report file selection xml.
    /// </summary>
    private string ReportFileSelectionXml { get; set; }

    /// <summary>
    /// Gets or sets the report table selection xml.
    /// </summary>
    private string ReportTableSelectionXml { get; set; }

    /// <summary>
    /// Gets or sets whether SQL connection is to be used.
    /// </summary>
    public bool UseSQLConnection { get; set; }

    /// <summary>
    /// Gets or sets whether the SQL connection option is enabled.
    /// </summary>
    public bool UseSQLConnectionOptionEnabled { get; set; }

    /// <summary>
    /// Event fired when the open ranges window request is made.
    /// </summary>
    public event EventHandler<OpenRangesWindowEventArguments> OpenRangesWindowEvent;

    /// <summary>
    /// Event raised when the report parameter settings change.
    /// </summary>
    public event EventHandler<SettingsChangedEventArguments> SettingsChanged;

    /// <summary>
    /// Property changed event.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises the property changed event.
    /// </summary>
    /// <param name="strPropertyName"></param>
    private void RaisePropertyChanged(string strPropertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
      }
    }

    #region IDisposable Support

    private bool Disposed = false; // To detect redundant calls

    /// <summary>
    /// Disposes the object.
    /// </summary>
    /// <param name="bDisposing"></param>
    private void Dispose(bool bDisposing)
    {
      // Repeated calls do nothing. Only the business report is released, through the
      // BusinessReport setter.
      if (!Disposed)
      {
        BusinessReport = null;
        Disposed = true;
      }
    }

    /// <summary>
    /// Disposes the object.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
