/*
 * Returns a connection string by name; Azure storage asks for "AzureStorage".
 */
namespace Sitecore.PackageManagementService.Abstractions.Configurations
{
  public abstract class ConnectionStringFactory
  {
    public abstract string GetConnectionString(string name);
  }
}
