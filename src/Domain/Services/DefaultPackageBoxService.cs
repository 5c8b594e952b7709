/*
 * Builds an in-memory zip of a package: the package file and then the metadata file are opened
 * through the repository and copied into entries of the same names, and the stream is rewound
 * before it is returned.
 */
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.Exceptions;
using Sitecore.PackageManagementService.Abstractions.Packages;
using Sitecore.PackageManagementService.Abstractions.Repositories;
using Sitecore.PackageManagementService.Abstractions.Services;

namespace Sitecore.PackageManagementService.Domain.Services
{
  /// <summary>
  /// Boxes a package as a zip archive holding its package file and its metadata file.
  /// </summary>
  public class DefaultPackageBoxService : PackageBoxService
  {
    private readonly PackageRepository _packageRepository;
    private readonly ServiceWrapper _serviceWrapper;

    public DefaultPackageBoxService(PackageRepository packageRepository, ServiceWrapper serviceWrapper)
    {
      _packageRepository = packageRepository;
      _serviceWrapper = serviceWrapper;
    }

    public override async Task<Stream> BoxAsync(PackageInfo package)
    {
      var box = new MemoryStream();
      // leaveOpen keeps the MemoryStream usable after the archive is disposed; that disposal
      // writes the zip's central directory, so the data is complete only after this block.
      using (var archive = new ZipArchive(box, ZipArchiveMode.Create, true))
      {
        foreach (var fileName in new[] { _serviceWrapper.PackageFileName, _serviceWrapper.MetadataFileName })
        {
          using (var file = await _packageRepository.OpenFileAsync(package, fileName).ConfigureAwait(false))
          {
            if (file == null)
            {
              // Boxing stops at the first missing file, and the partly written stream is never
              // returned.
              throw new PackageDataCorruptedException("The package at " + package.Location + " has no " + fileName + ".");
            }

            using (var entry = archive.CreateEntry(fileName).Open())
            {
              await file.CopyToAsync(entry).ConfigureAwait(false);
            }
          }
        }
      }

      box.Position = 0;
      return box;
    }
  }
}
