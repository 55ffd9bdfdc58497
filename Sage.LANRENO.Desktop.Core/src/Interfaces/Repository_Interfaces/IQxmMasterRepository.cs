/*
 * Contract with one member, QxmMasterExists, which answers true or false.
 */
namespace Sage.LANRENO.Desktop.Core.Interfaces.Repository_Interfaces
{
    public interface IQxmMasterRepository
    {
        bool QxmMasterExists();
    }
}
