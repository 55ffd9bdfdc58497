/*
 * Declares a COM-visible audit over task registration: a caller keeps the numeric stamp from
 * CurrentDateTimeStamp and later asks which tasks were added or removed after it.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Desktop
{
	/// <summary>
	/// Interface that defines an audit trail for task registration.
	/// </summary>
	[ComVisible( true )]
	[Guid( "2369FBB0-F05C-4fa8-84FB-DD1AEC6BB134" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	[AutomationProxy( true )]
	public interface ITaskRegistrarAudit
	{
		[DispId( 1 )]
		long CurrentDateTimeStamp{ get; }

		[DispId( 2 )]
		bool HaveUpdates( long dateTimeStamp );

		[DispId( 3 )]
		bool HaveAdditions( long dateTimeStamp );

		[DispId( 4 )]
		[return: MarshalAs( UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT )]
		ITaskInfoSet[] Additions( long dateTimeStamp );

		[DispId( 5 )]
		bool HaveDeletions( long dateTimeStamp );
		
		/// <summary>
		/// Deletions returns keys alone and, unlike Additions, carries no SAFEARRAY marshaling
		/// attribute.
		/// </summary>
		[DispId( 6 )]
		string[] Deletions( long dateTimeStamp );
	}
}
