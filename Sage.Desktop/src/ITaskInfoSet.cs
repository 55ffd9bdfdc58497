using System;
using System.Runtime.InteropServices;

namespace Sage.Desktop
{
	/// <summary>
	/// Helper interface to support COM compatible methods.
	/// </summary>
	[ComVisible( true )]
	[Guid( "AFA519EC-F729-471f-A438-3C0719647E79" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	[AutomationProxy( true )]
	public interface ITaskInfoSet
	{
		/// <summary>
		/// Key is the task key; Path is the provider path.
		/// </summary>
		[DispId( 1 )]
		string Key{ get; }

		[DispId( 2 )]
		string Path{ get; }

		/// <summary>
		/// Holds the mapped desktop category, not necessarily the category passed in.
		/// </summary>
		[DispId( 3 )]
		string Category{ get; }
	}
}
