/*
 * Extension registrar that stores its entries under the "Snapins" data path of the shared
 * extensions table.
 */
namespace Sage.Desktop
{
    internal class SnapinRegistrar : ExtensionRegistrarBase
    {
        public SnapinRegistrar() : base()
        {
        }

        protected override string DataPath
        {
            get
            {
                return "Snapins";
            }
        }
    }
}
