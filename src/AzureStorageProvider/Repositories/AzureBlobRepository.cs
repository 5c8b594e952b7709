/*
 * Lists packages in Azure Blob storage: a root and path segments are joined with "/" into a place,
 * every virtual folder directly below it is one package read through AzureBlobPackageInfoFactory,
 * and each package's Location is that place plus its folder name. OpenFileAsync reads a named blob
 * from the directory at that Location.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Azure.Storage.Blob;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.Packages;
using Sitecore.PackageManagementService.Abstractions.Repositories;
using Sitecore.PackageManagementService.AzureStorageProvider.Packages;

namespace Sitecore.PackageManagementService.AzureStorageProvider.Repositories
{
  /// <summary>
  /// Finds packages in Azure Blob storage, with the same layout as on the file system.
  /// </summary>
  public class AzureBlobRepository : PackageRepository
  {
    private readonly AzureStoragePathFactory _pathFactory;
    private readonly AzureBlobPackageInfoFactory _packageInfoFactory;
    private readonly ServiceWrapper _serviceWrapper;

    public AzureBlobRepository(AzureStoragePathFactory pathFactory, AzureBlobPackageInfoFactory packageInfoFactory, ServiceWrapper serviceWrapper)
    {
      _pathFactory = pathFactory;
      _packageInfoFactory = packageInfoFactory;
      _serviceWrapper = serviceWrapper;
    }

    public override Task<IEnumerable<PackageInfo>> GetHotfixesAsync(params string[] path)
    {
      return GetPackagesAsync(_serviceWrapper.HotfixesRoot, path);
    }

    public override Task<IEnumerable<PackageInfo>> GetUpdatesAsync(params string[] path)
    {
      return GetPackagesAsync(_serviceWrapper.UpdatesRoot, path);
    }

    public override async Task<Stream> OpenFileAsync(PackageInfo package, string fileName)
    {
      var blob = _pathFactory.GetDirectory(package.Location).GetBlockBlobReference(fileName);
      // A missing blob gives null; DefaultPackageBoxService turns that null into
      // PackageDataCorruptedException.
      return await blob.ExistsAsync().ConfigureAwait(false) ? await blob.OpenReadAsync().ConfigureAwait(false) : null;
    }

    protected virtual async Task<IEnumerable<PackageInfo>> GetPackagesAsync(string root, string[] path)
    {
      // Example: root "packageData/hotfixes/" with path ("Platform", "9.1.0") gives
      // "packageData/hotfixes/Platform/9.1.0"; TrimEnd stops a double slash.
      var place = string.Join("/", new[] { root.TrimEnd('/') }.Concat(path));
      var directory = _pathFactory.GetDirectory(place);
      var packages = new List<PackageInfo>();
      // Only the container is checked; a missing prefix in an existing container lists nothing and
      // so also gives an empty result.
      if (!await directory.Container.ExistsAsync().ConfigureAwait(false))
      {
        return packages;
      }

      BlobContinuationToken token = null;
      do
      {
        // Listing is paged; the loop follows continuation tokens until none is returned.
        var segment = await directory.ListBlobsSegmentedAsync(token).ConfigureAwait(false);
        foreach (var folder in segment.Results.OfType<CloudBlobDirectory>())
        {
          // Prefix is relative to the container and ends in "/", e.g.
          // "hotfixes/Platform/9.1.0/KB1/"; only its last segment is added to place, so the
          // location keeps the container segment.
          packages.Add(await _packageInfoFactory.CreateAsync(place + "/" + folder.Prefix.TrimEnd('/').Split('/').Last()).ConfigureAwait(false));
        }

        token = segment.ContinuationToken;
      }
      while (token != null);

      return packages;
    }
  }
}
