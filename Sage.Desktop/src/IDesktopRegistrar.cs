/*
 * Declares the COM-visible dual interface through which callers reach the product, path and task
 * registrars, get an extension registrar by a type string, and register, unregister or list
 * desktop IDs.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Desktop
{
	/// <summary>
	/// Defines a COM-compatable interface for registering desktops.
	/// </summary>
	[ComVisible( true )]
	[System.Runtime.InteropServices.Guid( "9A1A7CC3-DD89-4920-866E-7E0A7A4AD584" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	[AutomationProxy( true )]
	public interface IDesktopRegistrar
	{
		[DispId( 1 )]
		IProductRegistrar ProductRegistrar{ get; }
		
		[DispId( 2 )]
		Sage.Configuration.IPathRegistrar PathRegistrar{ get; }
		
		[DispId( 3 )]
		ITaskRegistrar TaskRegistrar{ get; }
		
		[DispId( 4 )]
		IExtensionRegistrar GetRegistrar( string extensionType );
		
		[DispId( 5 )]
		void RegisterDesktop( string ID );
		
		[DispId( 6 )]
		void UnregisterDesktop( string ID );

		/// <summary>
		/// The string array is marshaled as a SAFEARRAY of VARIANTs so late-bound script clients
		/// can enumerate it.
		/// </summary>
		[DispId( 7 )]
		[return: MarshalAs( UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT )]
		string[] GetRegisteredDesktops();
	}
}
