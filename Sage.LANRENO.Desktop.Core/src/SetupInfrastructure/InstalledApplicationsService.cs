namespace Sage.LANRENO.SetupInfrastructure.Services
{
    /// <summary>
    /// The applications installed on this machine, as the desktop's set-up knows them.
    /// </summary>
    public interface IInstalledApplicationsService
    {
    }

    public class InstalledApplicationsService : IInstalledApplicationsService
    {
    }
}
