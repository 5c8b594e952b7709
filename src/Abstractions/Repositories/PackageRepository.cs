using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Sitecore.PackageManagementService.Abstractions.Packages;

namespace Sitecore.PackageManagementService.Abstractions.Repositories
{
  /// <summary>
  /// Finds packages: each package of a place sits in a folder of its own below it.
  /// </summary>
  public abstract class PackageRepository
  {
    /// <summary>
    /// Every package below HotfixesRoot/{path}, in no order; empty where that place doesn't exist.
    /// </summary>
    public abstract Task<IEnumerable<PackageInfo>> GetHotfixesAsync(params string[] path);

    /// <summary>
    /// Every package below UpdatesRoot/{path}, in no order; empty where that place doesn't exist.
    /// </summary>
    public abstract Task<IEnumerable<PackageInfo>> GetUpdatesAsync(params string[] path);

    /// <summary>
    /// Opens one of the package's files, or yields null when the package has no such file.
    /// </summary>
    public abstract Task<Stream> OpenFileAsync(PackageInfo package, string fileName);
  }
}
