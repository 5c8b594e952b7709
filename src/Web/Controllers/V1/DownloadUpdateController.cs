/*
 * Serves update packages as file downloads, either for a module on a given Sitecore version or for
 * the platform itself. Each action parses its route segments into SitecoreVersionInfo values,
 * looks the update up in PackageService, and answers 404 when the lookup returns null. Otherwise
 * it boxes the package with PackageBoxService and streams the blob as an application/octet-stream
 * file named after the product and version. The Sitecore version is the first segment of every
 * route here, whereas the hotfix download routes do not start with it.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Web.Http;
using Sitecore.PackageManagementService.Abstractions.Services;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.Web.ActionResults;
using Sitecore.PackageManagementService.Web.Filters;

namespace Sitecore.PackageManagementService.Web.Controllers.V1
{
  [ApiVersion("1.0")]
  [RoutePrefix("api/download/updates")]
  [ConfigurableAuthorize]
  public class DownloadUpdateController : ApiController
  {
    private readonly PackageService _packageService;
    private readonly PackageBoxService _packageBoxService;

    public DownloadUpdateController(PackageService packageService, PackageBoxService packageBoxService)
    {
      _packageService = packageService;
      _packageBoxService = packageBoxService;
    }

    [Route("{sitecoreVersion}/modules/{moduleName}/{moduleVersion}/{packageVersion}")]
    public async Task<IHttpActionResult> GetModulePackageAsync(string sitecoreVersion, string moduleName, string moduleVersion, string packageVersion)
    {
      var sitecoreVersionInfo = SitecoreVersionInfo.Parse(sitecoreVersion);
      var moduleVersionInfo = SitecoreVersionInfo.Parse(moduleVersion);
      // Update package versions go through SitecoreVersionInfo rather than PackageVersionInfo, the
      // same parser used for the Sitecore and module versions.
      var packageVersionInfo = SitecoreVersionInfo.Parse(packageVersion);
      // The lookup is keyed on all four values: module name, Sitecore version, module version and
      // the requested package version.
      var package = await _packageService.GetModuleUpdateAsync(moduleName, sitecoreVersionInfo, moduleVersionInfo, packageVersionInfo);
      if (package is null)
      {
        return NotFound();
      }

      var blob = await _packageBoxService.BoxAsync(package);
      // The file name joins the product name and version with a space, using the invariant
      // culture.
      return new OkFileDownloadResult(Request, blob, "application/octet-stream", FormattableString.Invariant($"{package.ProductName} {package.Version}"));
    }

    [Route("{sitecoreVersion}/platforms/{packageVersion}")]
    public async Task<IHttpActionResult> GetPlatformPackageAsync(string sitecoreVersion, string packageVersion)
    {
      var sitecoreVersionInfo = SitecoreVersionInfo.Parse(sitecoreVersion);
      var packageVersionInfo = SitecoreVersionInfo.Parse(packageVersion);
      // This route has no group segment, so the group name is fixed to "platform"; the version 2
      // update routes take the group from the URL instead.
      var package = await _packageService.GetPlatformUpdateAsync("platform", sitecoreVersionInfo, packageVersionInfo);
      if (package is null)
      {
        return NotFound();
      }

      var blob = await _packageBoxService.BoxAsync(package);
      return new OkFileDownloadResult(Request, blob, "application/octet-stream", FormattableString.Invariant($"{package.ProductName} {package.Version}"));
    }
  }
}
