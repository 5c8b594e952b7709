/*
 * Answers package queries by turning each into a repository path, sorting the packages found by
 * version, and then taking the last for a latest lookup or the first equal version for an exact
 * one. Latest and exact lookups call the list methods, so each of them lists and sorts the whole
 * folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.PackageManagementService.Abstractions.Packages;
using Sitecore.PackageManagementService.Abstractions.Repositories;
using Sitecore.PackageManagementService.Abstractions.Services;
using Sitecore.PackageManagementService.Abstractions.Versions;

namespace Sitecore.PackageManagementService.Domain.Services
{
  public class DefaultPackageService : PackageService
  {
    private readonly PackageRepository _packageRepository;

    public DefaultPackageService(PackageRepository packageRepository)
    {
      _packageRepository = packageRepository;
    }

    public override async Task<IEnumerable<PackageInfo>> GetHotfixesAsync(string productName, VersionInfo productVersion)
    {
      // Hotfixes sit at HotfixesRoot/{productName}/{productVersion}; ToString gives all three
      // parts, e.g. "9.1.0", so a folder named "9.1" is not found.
      return Order(await _packageRepository.GetHotfixesAsync(productName, productVersion.ToString()).ConfigureAwait(false));
    }

    public override async Task<PackageInfo> GetLatestHotfixAsync(string productName, VersionInfo productVersion)
    {
      // The list ascends, so LastOrDefault gives the highest version, or null when empty: 1.0.2,
      // 1.0.10 and 1.1.0 sort as numbers, not text, and 1.1.0 is returned.
      return (await GetHotfixesAsync(productName, productVersion).ConfigureAwait(false)).LastOrDefault();
    }

    public override async Task<PackageInfo> GetHotfixAsync(string productName, VersionInfo productVersion, VersionInfo packageVersion)
    {
      return Find(await GetHotfixesAsync(productName, productVersion).ConfigureAwait(false), packageVersion);
    }

    public override async Task<IEnumerable<PackageInfo>> GetModuleUpdatesAsync(string moduleName, VersionInfo sitecoreVersion, VersionInfo moduleVersion)
    {
      // Module updates sit at UpdatesRoot/{sitecoreVersion}/{moduleName}/{moduleVersion}, Sitecore
      // version first.
      return Order(await _packageRepository.GetUpdatesAsync(sitecoreVersion.ToString(), moduleName, moduleVersion.ToString()).ConfigureAwait(false));
    }

    public override async Task<PackageInfo> GetLatestModuleUpdateAsync(string moduleName, VersionInfo sitecoreVersion, VersionInfo moduleVersion)
    {
      return (await GetModuleUpdatesAsync(moduleName, sitecoreVersion, moduleVersion).ConfigureAwait(false)).LastOrDefault();
    }

    public override async Task<PackageInfo> GetModuleUpdateAsync(string moduleName, VersionInfo sitecoreVersion, VersionInfo moduleVersion, VersionInfo packageVersion)
    {
      return Find(await GetModuleUpdatesAsync(moduleName, sitecoreVersion, moduleVersion).ConfigureAwait(false), packageVersion);
    }

    public override async Task<IEnumerable<PackageInfo>> GetPlatformUpdatesAsync(string platformGroup, VersionInfo sitecoreVersion)
    {
      // Platform updates sit at UpdatesRoot/{sitecoreVersion}/{platformGroup}, the level where
      // module names are.
      return Order(await _packageRepository.GetUpdatesAsync(sitecoreVersion.ToString(), platformGroup).ConfigureAwait(false));
    }

    public override async Task<PackageInfo> GetLatestPlatformUpdateAsync(string platformGroup, VersionInfo sitecoreVersion)
    {
      return (await GetPlatformUpdatesAsync(platformGroup, sitecoreVersion).ConfigureAwait(false)).LastOrDefault();
    }

    public override async Task<PackageInfo> GetPlatformUpdateAsync(string platformGroup, VersionInfo sitecoreVersion, VersionInfo packageVersion)
    {
      return Find(await GetPlatformUpdatesAsync(platformGroup, sitecoreVersion).ConfigureAwait(false), packageVersion);
    }

    protected virtual IEnumerable<PackageInfo> Order(IEnumerable<PackageInfo> packages)
    {
      // OrderBy uses VersionInfo's comparison and is stable, so equal versions keep the
      // repository's order; ToList sorts once so the result can be enumerated repeatedly.
      return packages.OrderBy(x => x.Version).ToList();
    }

    protected virtual PackageInfo Find(IEnumerable<PackageInfo> packages, VersionInfo version)
    {
      // Among equal versions the first in sorted order wins; a null version matches nothing and
      // gives null.
      return packages.FirstOrDefault(x => x.Version.Equals(version));
    }
  }
}
