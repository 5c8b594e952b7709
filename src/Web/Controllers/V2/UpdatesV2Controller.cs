/*
 * Returns update package details for modules and platform groups on a given Sitecore version. Each
 * action parses the route's version strings into SitecoreVersionInfo values. It then asks
 * PackageService for the latest update, the full list, or one specific version, and maps each
 * result to the API's Package model through ToPackageModel. Single-item lookups answer 404 when
 * the service returns null, while list lookups answer 200 with an empty collection. The controller
 * holds only the injected PackageService between calls.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Web.Http;
using Sitecore.PackageManagementService.Abstractions.Services;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.Web.Models.Extensions;

namespace Sitecore.PackageManagementService.Web.Controllers.V2
{
  [ApiVersion("2.0")]
  [RoutePrefix("api/updates")]
  public class UpdatesV2Controller : ApiController
  {
    private readonly PackageService _packageService;

    public UpdatesV2Controller(PackageService packageService)
    {
      _packageService = packageService;
    }

    [HttpGet]
    [Route("{sitecoreVersion}/modules/{moduleName}/{moduleVersion}/latest")]
    public async Task<IHttpActionResult> GetLatestModulePackageAsync(string sitecoreVersion, string moduleName, string moduleVersion)
    {
      var sitecoreVersionInfo = SitecoreVersionInfo.Parse(sitecoreVersion);
      var moduleVersionInfo = SitecoreVersionInfo.Parse(moduleVersion);
      // The latest update depends on the Sitecore version and the module version together.
      var update = await _packageService.GetLatestModuleUpdateAsync(moduleName, sitecoreVersionInfo, moduleVersionInfo).ConfigureAwait(false);

      if (update is null)
      {
        return NotFound();
      }

      return Ok(update.ToPackageModel());
    }

    [HttpGet]
    [Route("{sitecoreVersion}/{platformGroup}/latest")]
    public async Task<IHttpActionResult> GetLatestPlatformPackageAsync(string sitecoreVersion, string platformGroup)
    {
      var sitecoreVersionInfo = SitecoreVersionInfo.Parse(sitecoreVersion);
      var update = await _packageService.GetLatestPlatformUpdateAsync(platformGroup, sitecoreVersionInfo).ConfigureAwait(false);
      if (update is null)
      {
        return NotFound();
      }

      return Ok(update.ToPackageModel());
    }

    [HttpGet]
    [Route("{sitecoreVersion}/modules/{moduleName}/{moduleVersion}")]
    public async Task<IHttpActionResult> GetModulePackagesAsync(string sitecoreVersion, string moduleName, string moduleVersion)
    {
      var sitecoreVersionInfo = SitecoreVersionInfo.Parse(sitecoreVersion);
      var moduleVersionInfo = SitecoreVersionInfo.Parse(moduleVersion);
      var updates = await _packageService.GetModuleUpdatesAsync(moduleName, sitecoreVersionInfo, moduleVersionInfo).ConfigureAwait(false);
      // A null list becomes an empty collection, so a module without updates gets 200 with no
      // items instead of 404.
      if (updates is null)
      {
        return Ok(Enumerable.Empty<Models.Package>());
      }

      // Select is lazy, so ToPackageModel runs for each update while the response body is written,
      // after this method has returned.
      return Ok(updates.Select(x => x.ToPackageModel()));
    }

    [HttpGet]
    [Route("{sitecoreVersion}/{platformGroup}")]
    public async Task<IHttpActionResult> GetPlatformPackagesAsync(string sitecoreVersion, string platformGroup)
    {
      var sitecoreVersionInfo = SitecoreVersionInfo.Parse(sitecoreVersion);
      var updates = await _packageService.GetPlatformUpdatesAsync(platformGroup, sitecoreVersionInfo).ConfigureAwait(false);
      // The empty-collection rule matches the module list: a missing list is reported as no
      // updates, not as not found.
      if (updates is null)
      {
        return Ok(Enumerable.Empty<Models.Package>());
      }

      return Ok(updates.Select(x => x.ToPackageModel()));
    }

    [HttpGet]
    [Route("{sitecoreVersion}/modules/{moduleName}/{moduleVersion}/{packageVersion}")]
    public async Task<IHttpActionResult> GetModulePackageAsync(string sitecoreVersion, string moduleName, string moduleVersion, string packageVersion)
    {
      var sitecoreVersionInfo = SitecoreVersionInfo.Parse(sitecoreVersion);
      var moduleVersionInfo = SitecoreVersionInfo.Parse(moduleVersion);
      var packageVersionInfo = SitecoreVersionInfo.Parse(packageVersion);
      // The specific module update is matched on module name, Sitecore version, module version and
      // package version, the same lookup used by the version 1 download.
      var update = await _packageService.GetModuleUpdateAsync(moduleName, sitecoreVersionInfo, moduleVersionInfo, packageVersionInfo).ConfigureAwait(false);

      if (update is null)
      {
        return NotFound();
      }

      return Ok(update.ToPackageModel());
    }

    [HttpGet]
    [Route("{sitecoreVersion}/{platformGroup}/{packageVersion}")]
    public async Task<IHttpActionResult> GetPlatformPackageAsync(string sitecoreVersion, string platformGroup, string packageVersion)
    {
      var sitecoreVersionInfo = SitecoreVersionInfo.Parse(sitecoreVersion);
      var packageVersionInfo = SitecoreVersionInfo.Parse(packageVersion);
      var update = await _packageService.GetPlatformUpdateAsync(platformGroup, sitecoreVersionInfo, packageVersionInfo).ConfigureAwait(false);
      if (update is null)
      {
        return NotFound();
      }

      // Only the mapped Package model is returned; no package file is boxed or streamed, unlike
      // the download controllers.
      return Ok(update.ToPackageModel());
    }
  }
}
