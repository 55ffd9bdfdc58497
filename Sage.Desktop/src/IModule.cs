/*
 * Declares a module record, hidden from COM, with read-write ids, name and information text,
 * install and removal dates, version, registration number and an Xml form.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Desktop
{
	/// <summary>
	/// Specifies a module interface. 
	/// </summary>
	[ComVisible( false )]
	public interface IModule
	{
		string Id
		{
			get;
			set;
		}

		string ProductId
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

		string Xml
		{
			get;
			set;
		}
	}
}
