/*
 * Declares a contract that accepts configuration XML through Update and exposes the resulting
 * UpdatedConfig.
 */
namespace Sage.Desktop
{
	public interface IConfigUpdateProvider
	{
		bool Update(string configXml);
		string UpdatedConfig { get; }
	}
}
