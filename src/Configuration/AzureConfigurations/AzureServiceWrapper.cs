/*
 * Supplies package storage roots and file names from a settings collection passed in at
 * construction, and falls back to built-in defaults. The roots are returned as relative paths and
 * are not resolved against any directory.
 */
using System.Collections.Specialized;

using Sitecore.PackageManagementService.Abstractions.Configurations;

namespace Sitecore.PackageManagementService.Configuration.AzureConfigurations
{
  public class AzureServiceWrapper : ServiceWrapper
  {
    private readonly NameValueCollection _appSettings;

    public AzureServiceWrapper(NameValueCollection appSettings)
    {
      _appSettings = appSettings;
    }

    public override string HotfixesRoot
    {
        // Only a missing key selects the default. A key set to an empty string returns empty,
        // unlike the file-name properties below.
        get { return _appSettings["HotfixesRoot"] ?? "packageData/hotfixes"; }
    }

    public override string UpdatesRoot { get { return _appSettings["UpdatesRoot"] ?? "packageData/updates"; } }

    public override string PackageFileName
    {
        get
        {
            var value = _appSettings["PackageFileName"];

            if (string.IsNullOrEmpty(value))
            {
                return "package.update";
            }

            return value;
        }
    }

    public override string MetadataFileName
    {
        get
        {
            var value = _appSettings["MetaFileName"];

            if (string.IsNullOrEmpty(value))
            {
                return "package.json";
            }

            return value;
        }
    }
  }
}
