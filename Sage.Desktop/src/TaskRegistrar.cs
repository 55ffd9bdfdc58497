/*
 * Stores each task provider as a key with its path under TaskProviders and its desktop category
 * under TaskCategories in the user-scope keyed store named by _applicationPath and _dataTable, and
 * writes a timestamped marker to an added or removed audit path on each register or unregister.
 * Each change is then forwarded to every COM handler whose ProgID is listed under
 * ChainedTaskHandlers. Listing and audit queries rebuild task info by joining the category and
 * provider entries on the key, and compare each marker's UTC file time with the caller's stamp.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using Sage.Configuration;
using Sage.Diagnostics;

namespace Sage.Desktop
{
	/// <summary>
	/// Helper to map ids to names and manage tasks.
	/// </summary>
	internal class TaskRegistrar : RegistrarBase, ITaskRegistrar, ITaskRegistrarAudit
	{		
		#region Private Constants
		/// <summary>
		/// Section names in the keyed store for provider paths, categories, the two audit trails
		/// and the chained handler ProgIDs.
		/// </summary>
		private const string _providerDataPath = "TaskProviders";
		private const string _categoryDataPath = "TaskCategories";
		private const string _tasksAddedAuditPath = @"TaskProviderAudit\Added";
		private const string _tasksRemovedAuditPath = @"TaskProviderAudit\Removed";
		private const string _taskHandlersDataPath = "ChainedTaskHandlers";
		/// <summary>
		/// The only categories DesktopCategory keeps as given; any other value is stored as the
		/// third-party category.
		/// </summary>
		private const string _suiteProviderCategory = "F2647C1D-D95B-4725-A4D5-B21D2D14D554";
		private const string _productProviderCategory = "8CF4310B-E044-45d0-ADA3-98DDA1B0FB04";
		private const string _webLinkProviderCategory = "0308E15E-CB67-4e29-88C4-A99FC0A5253C";
		private const string _thirdPartyProviderCategory = "A9A2758E-BD2E-404d-9889-2CFFFB725DBE"; 
		#endregion
	
		#region Types and Delegates
		private enum AuditType
		{
			Addition,
			Deletion
		}
		#endregion

		#region Constructors and Destructor
		public TaskRegistrar()
		{
		} 
		#endregion

		#region Public Methods (ITaskRegistrar)
		/// <summary>
		/// Key and path must be non-empty, but taskCategory is not checked, since DesktopCategory
		/// turns null or any unrecognized value into the third-party category.
		/// </summary>
		public void RegisterTasks( string key, string path, string taskCategory )
		{
			ArgumentValidator.ValidateNonEmptyString( key, "key", "Sage.Desktop.TaskRegistrar" );
			ArgumentValidator.ValidateNonEmptyString( path, "path", "Sage.Desktop.TaskRegistrar" );

			// Path and category are stored under the same key in two sections, and the listing and
			// audit queries report a key only when it is present in both.
			RegisterExtension( key, path, _providerDataPath );
			RegisterExtension( key, DesktopCategory( taskCategory ), _categoryDataPath );
			UpdateAuditTrail( key, AuditType.Addition );

			// Chained handlers receive the caller's original taskCategory, not the mapped category
			// stored above.
			ITaskRegistrar[] chainedHandlers = GetChainedHandlers();
			try
			{
				for ( int i = 0; i < chainedHandlers.Length; i++ )
				{
					// A handler that throws leaves the rest uncalled.
					chainedHandlers[i].RegisterTasks( key, path, taskCategory );
				}
			}
			finally
			{
				// Every created handler is released, also when one of them throws.
				Array.ForEach( chainedHandlers, handler => Marshal.ReleaseComObject( handler ) );
			}
		}

		/// <summary>
		/// Only the provider and category entries and a removal marker are written here; the key's
		/// addition marker is left as it is.
		/// </summary>
		public void UnRegisterTasks( string key )
		{
			ArgumentValidator.ValidateNonEmptyString( key, "key", "Sage.Desktop.TaskRegistrar" );

			UnRegisterExtension( key, _providerDataPath );
			UnRegisterExtension( key, _categoryDataPath );
			UpdateAuditTrail( key, AuditType.Deletion );

			ITaskRegistrar[] chainedHandlers = GetChainedHandlers();
			try
			{
				for ( int i = 0; i < chainedHandlers.Length; i++ )
				{
					chainedHandlers[i].UnRegisterTasks( key );
				}
			}
			finally
			{
				Array.ForEach( chainedHandlers, handler => Marshal.ReleaseComObject( handler ) );
			}
		}

		/// <summary>
		/// Stamps are positive UTC file times, so a stamp of 0 makes Additions return every marked
		/// task that still has both a category and a provider entry.
		/// </summary>
		public ITaskInfoSet[] GetRegisteredTaskInfo()
		{
			return Additions( 0 );
		}

		/// <summary>
		/// Results are sorted by key and each one carries the mapped category. For example, asking
		/// for an unrecognized category "X" maps it to the third-party constant and returns every
		/// third-party task.
		/// </summary>
		public ITaskInfoSet[] GetRegisteredTaskInfoByCategory( string taskCategory )
		{
			ITaskInfoSet[] taskInfoSets = null;
			SortedList tempValues = new SortedList();
			string desktopCategory = DesktopCategory( taskCategory );
			IKeyedValues keyedValues = DataRegistry.CreateKeyedValueSet( DataScope.User, _applicationPath, _dataTable );

			IKeyValueSet[] allCats = keyedValues.GetAllKeyValueSets( _categoryDataPath );
			if ( allCats.Length >0 )
			{
				foreach ( IKeyValueSet catSet in allCats )
				{
					if ( catSet.Value == desktopCategory && keyedValues.Contains( _providerDataPath, catSet.Key ) == true )
					{
						// Value is overwritten with the provider path so the entry holds key and
						// path; SortedList.Add throws ArgumentException if a key repeats.
						catSet.Value = keyedValues.GetValue( _providerDataPath, catSet.Key );
						tempValues.Add( catSet.Key, catSet );
					}
				}
			}

			taskInfoSets = new ITaskInfoSet[tempValues.Count];
			for ( int i=0; i<tempValues.Count; i++ )
			{
				IKeyValueSet tempValue = (IKeyValueSet)tempValues.GetByIndex( i );
				taskInfoSets[i] = new TaskInfoSet( tempValue.Key, tempValue.Value, desktopCategory );
			}

			return taskInfoSets;
		}
		#endregion

		#region Public Methods (Chained Handlers)

		/// <summary>
		/// The ProgID is stored before the handler is created, so if creation fails the exception
		/// reaches the caller while the ProgID stays listed, and GetChainedHandlers logs and skips
		/// it on later calls.
		/// </summary>
		public void RegisterChainedHandler( string progId )
		{
			ArgumentValidator.ValidateNonEmptyString( progId, "progId", "Sage.Desktop.TaskRegistrar" );

			// Update chained handler lists.
			RegisterKey( progId, _taskHandlersDataPath );

			// Build existing configurations.
			ITaskRegistrar registrar = CreateCOMHandler( progId );
			// Replays every registered task into the new handler with its stored category, so a
			// task registered under an unrecognized category arrives with the third-party
			// constant.
			ITaskInfoSet[] taskInfos = GetRegisteredTaskInfo();
			try
			{
				foreach ( ITaskInfoSet taskInfo in taskInfos )
				{
					registrar.RegisterTasks( taskInfo.Key, taskInfo.Path, taskInfo.Category );
				}
			}
			finally
			{
				Marshal.ReleaseComObject( registrar );
			}
		}

		/// <summary>
		/// Only the ProgID entry is removed; no handler is created and tasks already given to it
		/// are not withdrawn.
		/// </summary>
		public void UnRegisterChainedHandler( string progId )
		{
			ArgumentValidator.ValidateNonEmptyString( progId, "progId", "Sage.Desktop.TaskRegistrar" );
			UnRegisterExtension( progId, _taskHandlersDataPath );
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Suite, product and web-link constants pass through unchanged. Null, empty and every
		/// other string, including the third-party constant itself, give the third-party constant.
		/// </summary>
		private string DesktopCategory( string category )
		{
			string desktopCategory = null;

			if ( category == _suiteProviderCategory || category == _productProviderCategory || category == _webLinkProviderCategory )
			{
				desktopCategory = category;
			}
			else
			{
				desktopCategory = _thirdPartyProviderCategory;
			}

			return desktopCategory;
		}

		/// <summary>
		/// A ProgID that fails to create is written to the event log and left out, so the array is
		/// never null and may be shorter than the list. The caller must release the returned
		/// objects.
		/// </summary>
		private ITaskRegistrar[] GetChainedHandlers()
		{
			ITaskRegistrar[] handlers = null;
			ArrayList temp = new ArrayList();
			IKeyedValues values = DataRegistry.CreateKeyedValueSet( DataScope.User, _applicationPath, _dataTable );
			IKeyValueSet[] list = values.GetAllKeyValueSets( _taskHandlersDataPath );

			foreach ( IKeyValueSet keySet in list )
			{
				try
				{
					temp.Add( CreateCOMHandler( keySet.Key ) );
				}
				catch ( Exception e )
				{
					EventLogger.WriteMessage( "Desktop Task Registrar", String.Format( Strings.ErrorCreatingChainedHandlerFormat, keySet.Key ), MessageType.Error );
				}
			}
			
			handlers = new ITaskRegistrar[temp.Count];
			for ( int i=0; i<temp.Count; i++ )
			{
				handlers[i] = (ITaskRegistrar)temp[i];
			}

			return handlers;
		}

		/// <summary>
		/// Type.GetTypeFromProgID returns null for an unknown ProgID, which makes
		/// Activator.CreateInstance throw; an object that does not implement ITaskRegistrar makes
		/// the cast throw.
		/// </summary>
		private ITaskRegistrar CreateCOMHandler( string ProgID )
		{
			Type t = Type.GetTypeFromProgID( ProgID );
			return (ITaskRegistrar)Activator.CreateInstance( t );
		}

		/// <summary>
		/// The current UTC file time is written as decimal text in the path value, which Additions
		/// and Deletions read back from each marker's Path.
		/// </summary>
		private void UpdateAuditTrail( string key, AuditType type )
		{
			string dataPath = ( ( type == AuditType.Addition ) ? _tasksAddedAuditPath : _tasksRemovedAuditPath );
			RegisterExtension( key, DateTime.Now.ToFileTimeUtc().ToString(), dataPath );
		}
		#endregion

		#region ITaskRegistrarAudit Members

		/// <summary>
		/// Uses the same clock and scale as the audit markers, so a caller can keep this value and
		/// pass it later to see changes made since then.
		/// </summary>
		public long CurrentDateTimeStamp
		{
			get
			{
				return DateTime.Now.ToFileTimeUtc();
			}
		}

		/// <summary>
		/// Deletion markers are not read when additions are already found.
		/// </summary>
		public bool HaveUpdates( long dateTimeStamp )
		{
			return ( HaveAdditions(dateTimeStamp) || HaveDeletions( dateTimeStamp ) );
		}

		public bool HaveAdditions( long dateTimeStamp )
		{
			ITaskInfoSet[] addedInfo = Additions( dateTimeStamp );
			return ( addedInfo.Length != 0 );
		}

		/// <summary>
		/// The comparison is strict, so a marker written in the same 100-nanosecond tick as the
		/// stamp is not reported. A marker whose key lacks a category or provider entry yields
		/// nothing.
		/// </summary>
		public ITaskInfoSet[] Additions( long dateTimeStamp )
		{
			ITaskInfoSet[] taskInfoSets = null;
			ArrayList tempValues = new ArrayList();
			IExtensionSet[] addedTaskMarkers = GetRegisteredExtensions( _tasksAddedAuditPath );

			if ( addedTaskMarkers.Length != 0 )
			{
				IKeyedValues keyedValues = DataRegistry.CreateKeyedValueSet( DataScope.User, _applicationPath, _dataTable );
				for ( int i=0; i<addedTaskMarkers.Length; i++ )
				{
					// Convert.ToInt64 throws FormatException if a marker's Path is not numeric
					// text.
					if ( Convert.ToInt64( addedTaskMarkers[i].Path ) > dateTimeStamp )
					{
						string key = addedTaskMarkers[i].Key;
						if ( keyedValues.Contains( _categoryDataPath, key ) )
						{
							string category = keyedValues.GetValue( _categoryDataPath, key );
							if ( keyedValues.Contains( _providerDataPath, key ) )
							{
								string provider = keyedValues.GetValue( _providerDataPath, key );
								TaskInfoSet taskInfo = new TaskInfoSet( key, provider, category );
								tempValues.Add( taskInfo );								
							}
						}
					}
				}
			}

			taskInfoSets = new ITaskInfoSet[tempValues.Count];
			for ( int i=0; i<tempValues.Count; i++ )
			{
				taskInfoSets[i] = (ITaskInfoSet)tempValues[i];
			}

			return taskInfoSets;
		}

		public bool HaveDeletions( long dateTimeStamp )
		{
			string[] deletions = Deletions( dateTimeStamp );
			return ( deletions.Length != 0 );
		}

		/// <summary>
		/// Removal markers are not checked against current registration, so a key removed after the
		/// stamp is reported even if it has since been registered again.
		/// </summary>
		public string[] Deletions( long dateTimeStamp )
		{
			string[] taskInfoSets = null;
			ArrayList tempValues = new ArrayList();
			IExtensionSet[] removedTaskMarkers = GetRegisteredExtensions( _tasksRemovedAuditPath );

			for ( int i=0; i<removedTaskMarkers.Length; i++ )
			{
				if ( Convert.ToInt64( removedTaskMarkers[i].Path ) > dateTimeStamp )
				{
					tempValues.Add( removedTaskMarkers[i].Key );
				}
			}

			taskInfoSets = new string[tempValues.Count];
			for ( int i=0; i<tempValues.Count; i++ )
			{
				taskInfoSets[i] = (string)tempValues[i];
			}

			return taskInfoSets;
		}
		#endregion
	}
}
