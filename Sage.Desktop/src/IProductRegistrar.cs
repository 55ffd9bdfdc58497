/*
 * Declares the COM-visible dual interface for registering and unregistering products and their
 * modules, asking whether either is registered, and reading installed products and product
 * history. The delegate beside it passes the sender and an id string to handlers of product
 * registration events.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Desktop
{
	#region Delegates
	/// <summary>
	/// Defines a delegate for product registration events.
	/// </summary>
	public delegate void ProductRegistrarEventHandler( object sender, string id );
	#endregion

	/// <summary>
	/// Defines a COM-compatable product registrar interface.
	/// </summary>
	[ComVisible( true )]
	[Guid( "8F0958D6-B4F2-4bf1-A17A-AF1FC545EE35" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	[AutomationProxy( true )]
	public interface IProductRegistrar
	{
		[DispId( 1 )]
		void RegisterProduct( 
			string productID,
			string productName,
			string productInfo,
			string customerName,
			string productVersion,
			string productRegistration );		
		
		/// <summary>
		/// A module is named by a product ID together with its own module ID, and the same pair is
		/// passed to UnRegisterModule and IsModuleRegistered.
		/// </summary>
		[DispId( 2 )]
		void RegisterModule(
			string productID,
			string moduleID,
			string moduleName,
			string moduleVersion,
			string moduleRegistration );

		[DispId( 3 )]
		void UnRegisterProduct( string productID );

		[DispId( 4 )]
		void UnRegisterModule( 
			string productID,
			string moduleID );
		
		[DispId( 5 )]
		bool IsProductRegistered( string ID );

		[DispId( 6 )]
		bool IsModuleRegistered( string productID, string moduleID );

		/// <summary>
		/// Installed products and history are each returned as one string, not as an array.
		/// </summary>
		[DispId( 7 )]
		string InstalledProducts{ get; }

		[DispId( 8 )]
		string ProductHistory{ get; }
	}
}
