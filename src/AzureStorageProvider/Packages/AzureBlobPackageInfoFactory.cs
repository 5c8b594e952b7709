/*
 * Reads one package from blob storage: the metadata blob named by MetadataFileName is downloaded
 * from the location's blob directory and parsed into a PackageInfo that keeps the location.
 */
using System.Threading.Tasks;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.Helpers;
using Sitecore.PackageManagementService.Abstractions.Packages;

namespace Sitecore.PackageManagementService.AzureStorageProvider.Packages
{
  /// <summary>
  /// Reads a package from the metadata blob below its prefix.
  /// </summary>
  public class AzureBlobPackageInfoFactory
  {
    private readonly AzureStoragePathFactory _pathFactory;
    private readonly ServiceWrapper _serviceWrapper;
    private readonly SerializationHelper _serializationHelper;

    public AzureBlobPackageInfoFactory(AzureStoragePathFactory pathFactory, ServiceWrapper serviceWrapper, SerializationHelper serializationHelper)
    {
      _pathFactory = pathFactory;
      _serviceWrapper = serviceWrapper;
      _serializationHelper = serializationHelper;
    }

    public virtual async Task<PackageInfo> CreateAsync(string location)
    {
      // A missing or unreadable blob fails in this download, outside Parse, so it is not turned
      // into MetadataBrokenException.
      var metadata = await _pathFactory.GetDirectory(location).GetBlockBlobReference(_serviceWrapper.MetadataFileName).DownloadTextAsync().ConfigureAwait(false);
      // The location is stored unchanged, so OpenFileAsync later resolves the same blob directory.
      return PackageInfo.Parse(_serializationHelper, metadata, location);
    }
  }
}
