/*
 * Extension registrar that uses the ExtensionRegistrarBase behavior, storing entries under
 * UserAssistanceLinks.
 */
namespace Sage.Desktop
{
	internal class UserAssistanceLinksRegistrar : ExtensionRegistrarBase
	{
		protected override string DataPath
		{
			get { return "UserAssistanceLinks"; }
		}

		public UserAssistanceLinksRegistrar()
		{
		}
	}
}
