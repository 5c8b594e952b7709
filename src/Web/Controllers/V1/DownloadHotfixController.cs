/*
 * Serves hotfix packages as file downloads, either for a named module or for the platform. Each
 * action parses the route's version strings and asks PackageService for the matching hotfix. It
 * answers 404 when the lookup returns null. Otherwise it hands the package to PackageBoxService
 * and streams the resulting blob back through OkFileDownloadResult as an application/octet-stream
 * file. Both actions follow the same order: parse, look up, box, respond.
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
  [RoutePrefix("api/download/hotfixes")]
  [ConfigurableAuthorize]
  public class DownloadHotfixController : ApiController
  {
    private readonly PackageService _packageService;
    private readonly PackageBoxService _packageBoxService;

    public DownloadHotfixController(PackageService packageService, PackageBoxService packageBoxService)
    {
      _packageService = packageService;
      _packageBoxService = packageBoxService;
    }

    [Route("modules/{moduleName}/{moduleVersion}/{packageVersion}")]
    public async Task<IHttpActionResult> GetModulePackageAsync(string moduleName, string moduleVersion, string packageVersion)
    {
      var moduleVersionInfo = SitecoreVersionInfo.Parse(moduleVersion);
      // The package version is parsed as PackageVersionInfo, while the module version goes through
      // SitecoreVersionInfo; the update download actions parse all three values as
      // SitecoreVersionInfo.
      var packageVersionInfo = PackageVersionInfo.Parse(packageVersion);
      var package = await _packageService.GetHotfixAsync(moduleName, moduleVersionInfo, packageVersionInfo).ConfigureAwait(false);
      // Boxing runs only after a successful lookup, so an unknown hotfix costs no packaging work
      // and yields a plain 404.
      if (package is null)
      {
        return NotFound();
      }

      var blob = await _packageBoxService.BoxAsync(package);
      // The download name is the product name, a space, then the version, formatted with the
      // invariant culture rather than the server's current culture.
      return new OkFileDownloadResult(Request, blob, "application/octet-stream", FormattableString.Invariant($"{package.ProductName} {package.Version}"));
    }

    [Route("platforms/{sitecoreVersion}/{packageVersion}")]
    public async Task<IHttpActionResult> GetPlatformPackageAsync(string sitecoreVersion, string packageVersion)
    {
      var sitecoreVersionInfo = SitecoreVersionInfo.Parse(sitecoreVersion);
      var packageVersionInfo = PackageVersionInfo.Parse(packageVersion);
      // Platform hotfixes use the same lookup as modules, with the fixed name "platform" and the
      // Sitecore version passed where the module version goes.
      var package = await _packageService.GetHotfixAsync("platform", sitecoreVersionInfo, packageVersionInfo);
      if (package is null)
      {
        return NotFound();
      }

      var blob = await _packageBoxService.BoxAsync(package);
      return new OkFileDownloadResult(Request, blob, "application/octet-stream", FormattableString.Invariant($"{package.ProductName} {package.Version}"));
    }
  }
}
