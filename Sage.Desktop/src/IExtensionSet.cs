/*
 * Declares a read-only key/path pair for COM clients, returned in arrays by
 * GetRegisteredExtensions on extension registrars.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Desktop
{
	/// <summary>
	/// Specifies an extension's key/path information.
	/// </summary>
	[ComVisible( true )]
	[Guid( "B84C92EB-5A99-4c21-BE3E-82951221556E" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	[AutomationProxy( true )]
	public interface IExtensionSet
	{
		[DispId( 1 )]
		string Key{ get; }
		
		[DispId( 2 )]
		string Path{ get; }
	}
}
