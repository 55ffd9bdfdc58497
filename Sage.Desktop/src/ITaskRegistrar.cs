/*
 * Declares the COM-visible dual interface for registering task providers by key with a path and a
 * category, listing them in full or by category, and adding or removing chained handlers by
 * ProgID.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Desktop
{
	/// <summary>
	/// Helper interface to support COM compatible methods.
	/// </summary>
	[ComVisible( true )]
	[Guid( "42C90D54-117E-42ea-9B2F-A205C2053A07" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	[AutomationProxy( true )]
	public interface ITaskRegistrar
	{
		[DispId( 1 )]
		void RegisterTasks( string key, string path, string taskCategory );
		
		[DispId( 2 )]
		void UnRegisterTasks( string key );

		/// <summary>
		/// Both listing methods return SAFEARRAYs of VARIANTs so script clients can enumerate them.
		/// </summary>
		[DispId( 3 )]
		[return: MarshalAs( UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT )]
		ITaskInfoSet[] GetRegisteredTaskInfo();

		[DispId( 4 )]
		[return: MarshalAs( UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT )]
		ITaskInfoSet[] GetRegisteredTaskInfoByCategory( string taskCategory );

		[DispId( 5 )]
		void RegisterChainedHandler( string progId );
		
		[DispId( 6 )]
		void UnRegisterChainedHandler( string progId );
	}
}
