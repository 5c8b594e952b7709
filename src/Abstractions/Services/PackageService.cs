/*
 * Abstract package queries over three kinds: hotfixes keyed by product name and version, module
 * updates keyed by module name, Sitecore version and module version, and platform updates keyed by
 * platform group and Sitecore version. Each kind offers a full list, the latest entry and an
 * exact-version lookup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Sitecore.PackageManagementService.Abstractions.Packages;
using Sitecore.PackageManagementService.Abstractions.Versions;

namespace Sitecore.PackageManagementService.Abstractions.Services
{
  /// <summary>
  /// Lists are ordered by version; latest and exact lookups yield null when nothing matches.
  /// </summary>
  public abstract class PackageService
  {
    public abstract Task<IEnumerable<PackageInfo>> GetHotfixesAsync(string productName, VersionInfo productVersion);

    public abstract Task<PackageInfo> GetLatestHotfixAsync(string productName, VersionInfo productVersion);

    /// <summary>
    /// packageVersion is matched by its three numbers only, so any VersionInfo subclass with the
    /// same parts finds the package.
    /// </summary>
    public abstract Task<PackageInfo> GetHotfixAsync(string productName, VersionInfo productVersion, VersionInfo packageVersion);

    public abstract Task<IEnumerable<PackageInfo>> GetModuleUpdatesAsync(string moduleName, VersionInfo sitecoreVersion, VersionInfo moduleVersion);

    public abstract Task<PackageInfo> GetLatestModuleUpdateAsync(string moduleName, VersionInfo sitecoreVersion, VersionInfo moduleVersion);

    public abstract Task<PackageInfo> GetModuleUpdateAsync(string moduleName, VersionInfo sitecoreVersion, VersionInfo moduleVersion, VersionInfo packageVersion);

    public abstract Task<IEnumerable<PackageInfo>> GetPlatformUpdatesAsync(string platformGroup, VersionInfo sitecoreVersion);

    public abstract Task<PackageInfo> GetLatestPlatformUpdateAsync(string platformGroup, VersionInfo sitecoreVersion);

    public abstract Task<PackageInfo> GetPlatformUpdateAsync(string platformGroup, VersionInfo sitecoreVersion, VersionInfo packageVersion);
  }
}
