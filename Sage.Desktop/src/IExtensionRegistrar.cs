using System;
using System.Runtime.InteropServices;

namespace Sage.Desktop
{
	/// <summary>
	/// This registrar is associated with a specific job, tab, etc...
	/// </summary>
	[ComVisible( true )]
	[Guid( "F39551AB-1760-49a0-9A9C-096416ABEC8B" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	[AutomationProxy( true )]
	public interface IExtensionRegistrar
	{
		/// <summary>
		/// Key names the entry; Path is the value stored for it.
		/// </summary>
		[DispId( 1 )]
		void RegisterExtension( string Key, string Path );
		
		[DispId( 2 )]
		void UnRegisterExtension( string Key );
		
		/// <summary>
		/// Marshalled as a SAFEARRAY of VARIANTs so script clients can enumerate it.
		/// </summary>
		[DispId( 3 )]
		[return: MarshalAs( UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT )]
		IExtensionSet[] GetRegisteredExtensions();
	}
}
