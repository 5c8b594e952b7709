/*
 * Lists packages on disk through IFileSystem: a root and path segments are combined into a folder,
 * each direct subfolder is one package whose metadata file is read and parsed, and the subfolder's
 * path becomes its Location, which OpenFileAsync later combines with a file name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.Helpers;
using Sitecore.PackageManagementService.Abstractions.IO;
using Sitecore.PackageManagementService.Abstractions.Packages;
using Sitecore.PackageManagementService.Abstractions.Repositories;

namespace Sitecore.PackageManagementService.Domain.Repositories
{
  /// <summary>
  /// Finds packages in the folders below the roots that the service wrapper names.
  /// </summary>
  public class FileSystemPackageRepository : PackageRepository
  {
    private readonly IFileSystem _fileSystem;
    private readonly ServiceWrapper _serviceWrapper;
    private readonly SerializationHelper _serializationHelper;

    public FileSystemPackageRepository(IFileSystem fileSystem, ServiceWrapper serviceWrapper, SerializationHelper serializationHelper)
    {
      _fileSystem = fileSystem;
      _serviceWrapper = serviceWrapper;
      _serializationHelper = serializationHelper;
    }

    public override Task<IEnumerable<PackageInfo>> GetHotfixesAsync(params string[] path)
    {
      // The listing runs synchronously; an error is thrown by this call itself instead of being
      // stored in the returned task.
      return Task.FromResult(GetPackages(_serviceWrapper.HotfixesRoot, path));
    }

    public override Task<IEnumerable<PackageInfo>> GetUpdatesAsync(params string[] path)
    {
      return Task.FromResult(GetPackages(_serviceWrapper.UpdatesRoot, path));
    }

    public override Task<Stream> OpenFileAsync(PackageInfo package, string fileName)
    {
      var file = _fileSystem.Path.Combine(package.Location, fileName);
      // A missing file gives null; the caller owns the opened stream and must dispose it.
      return Task.FromResult<Stream>(_fileSystem.File.Exists(file) ? _fileSystem.File.OpenRead(file) : null);
    }

    protected virtual IEnumerable<PackageInfo> GetPackages(string root, string[] path)
    {
      var place = _fileSystem.Path.Combine(new[] { root }.Concat(path).ToArray());
      if (!_fileSystem.Directory.Exists(place))
      {
        return Enumerable.Empty<PackageInfo>();
      }

      // ToList reads every metadata file now; a subfolder without one throws a file-not-found
      // error here, outside Parse, rather than MetadataBrokenException.
      return _fileSystem.Directory.GetDirectories(place)
        .Select(folder => PackageInfo.Parse(_serializationHelper, _fileSystem.File.ReadAllText(_fileSystem.Path.Combine(folder, _serviceWrapper.MetadataFileName)), folder))
        .ToList();
    }
  }
}
