using System.Linq;
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using Sitecore.PackageManagementService.Abstractions.Configurations;

namespace Sitecore.PackageManagementService.AzureStorageProvider
{
  /// <summary>
  /// Turns a path such as "packageData/hotfixes/platform" into a blob directory: the first segment
  /// names the container, lower-cased as Azure needs, and the rest prefixes the blob names.
  /// </summary>
  public class AzureStoragePathFactory
  {
    private readonly CloudBlobClient _client;

    public AzureStoragePathFactory(ConnectionStringFactory connectionStringFactory)
    {
      _client = CloudStorageAccount.Parse(connectionStringFactory.GetConnectionString("AzureStorage")).CreateCloudBlobClient();
    }

    public virtual CloudBlobDirectory GetDirectory(string path)
    {
      var segments = path.Split('/');
      return _client.GetContainerReference(segments[0].ToLowerInvariant()).GetDirectoryReference(string.Join("/", segments.Skip(1)));
    }
  }
}
