/*
 * Looks up a named entry in a supplied connection-string collection and returns only its
 * connection text.
 */
using System.Configuration;

using Sitecore.PackageManagementService.Abstractions.Configurations;

namespace Sitecore.PackageManagementService.Configuration
{
  public class DefaultConnectionStringFactory : ConnectionStringFactory
    {
        private readonly ConnectionStringSettingsCollection _connectionStringSettings;

        public DefaultConnectionStringFactory(ConnectionStringSettingsCollection connectionStringSettings)
        {
            _connectionStringSettings = connectionStringSettings;
        }

        public override string GetConnectionString(string name)
        {
            // An unknown name yields a null entry, and the null-conditional turns that into a null
            // result instead of an exception.
            return _connectionStringSettings[name]?.ConnectionString;
        }
    }
}
