/*
 * Extension registrar that uses the ExtensionRegistrarBase behavior with TemplateFolders as its
 * data path.
 */
using Sage.Diagnostics;

namespace Sage.Desktop
{
	internal class TemplateFolderRegistrar : ExtensionRegistrarBase
	{
		#region Constructors and Destructor
		public TemplateFolderRegistrar()
		{
		} 
		#endregion

		#region Override Methods
		protected override string DataPath
		{
			get{ return "TemplateFolders"; }
		}
		#endregion
	}
}
