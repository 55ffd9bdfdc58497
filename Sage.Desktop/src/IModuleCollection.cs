/*
 * Declares a non-generic collection of IModule entries that are looked up and removed by string
 * id.
 */
using System.Collections;

namespace Sage.Desktop
{
	public interface IModuleCollection : ICollection
	{
		void Add( IModule module );

		bool Contains( string id );

		void Clear();

		IModule Find( string id );

		void Remove( string id );
	}
}
