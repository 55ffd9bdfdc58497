/*
 * Declares a product record, hidden from COM, with read-write customer, id, name, information,
 * dates, version, registration number and Xml, plus a read-only Modules collection.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Desktop
{
	/// <summary>
	/// Specifies a product interface. 
	/// </summary>
	[ComVisible( false )]
	public interface IProduct
	{
		string Customer
		{
			get;
			set;
		}

		string Id
		{
			get;
			set;
		}

		string Name
		{
			get;
			set;
		}

		string Information
		{
			get;
			set;
		}

		DateTime InstallDate
		{
			get;
			set;
		}

		DateTime RemoveDate
		{
			get;
			set;
		}

		string Version
		{
			get;
			set;
		}

		string RegistrationNumber
		{
			get;
			set;
		}

		IModuleCollection Modules
		{
			get;
		}

		string Xml
		{
			get;
			set;
		}
	}
}
