using System.IO;
using System.Threading.Tasks;
using Sitecore.PackageManagementService.Abstractions.Packages;

namespace Sitecore.PackageManagementService.Abstractions.Services
{
  public abstract class PackageBoxService
  {
    /// <summary>
    /// Packs the package's files into one archive, ready to be read from its start.
    /// </summary>
    public abstract Task<Stream> BoxAsync(PackageInfo package);
  }
}
