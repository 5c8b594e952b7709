/*
 * Serves GET endpoints under api/updates (API version 1.0) that find update packages for a given
 * Sitecore version, either for a module or for the platform. Each action parses every version
 * segment with SitecoreVersionInfo.Parse and calls the matching PackageService update method. It
 * maps the results to Package models. Single lookups return 404 on null, and list lookups return
 * an empty 200. Awaits use ConfigureAwait(false), so the code after them does not resume on the
 * request's captured context; it only builds results from the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Web.Http;
using Sitecore.PackageManagementService.Abstractions.Services;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.Web.Models;
using Sitecore.PackageManagementService.Web.Models.Extensions;

namespace Sitecore.PackageManagementService.Web.Controllers.V1
{
  [ApiVersion("1.0")]
  [RoutePrefix("api/updates")]
  public class UpdatesController : ApiController
  {
    private readonly PackageService _packageService;

    public UpdatesController(PackageService packageService)
    {
      _packageService = packageService;
    }

    /// <summary>
    /// The literal "latest" segment outranks the {packageVersion} parameter in the route further
    /// down, so /latest requests come here instead of being treated as a package version.
    /// </summary>
    [HttpGet]
    [Route("{sitecoreVersion}/modules/{moduleName}/{moduleVersion}/latest")]
    public async Task<IHttpActionResult> GetLatestModulePackageAsync(string sitecoreVersion, string moduleName, string moduleVersion)
    {
      var parsedSitecoreVersion = SitecoreVersionInfo.Parse(sitecoreVersion);
      var parsedModuleVersion = SitecoreVersionInfo.Parse(moduleVersion);
      // The platform version is passed before the module version; both are the same
      // SitecoreVersionInfo type, so swapping them would still compile.
      var moduleInfo = await _packageService.GetLatestModuleUpdateAsync(moduleName, parsedSitecoreVersion, parsedModuleVersion).ConfigureAwait(false);

      if (moduleInfo == null)
        return NotFound();

      return Ok(moduleInfo.ToPackageModel());
    }

    /// <summary>
    /// As with modules, this literal route takes precedence over
    /// {sitecoreVersion}/platforms/{packageVersion} for requests ending in /latest.
    /// </summary>
    [HttpGet]
    [Route("{sitecoreVersion}/platforms/latest")]
    public async Task<IHttpActionResult> GetLatestPlatformPackageAsync(string sitecoreVersion)
    {
      var parsedSitecoreVersion = SitecoreVersionInfo.Parse(sitecoreVersion);
      // The literal "platform" matches HotfixesController.Platform, so platform updates and
      // platform hotfixes are requested under the same package name.
      var sitecoreInfo = await _packageService.GetLatestPlatformUpdateAsync("platform", parsedSitecoreVersion).ConfigureAwait(false);

      if (sitecoreInfo == null)
        return NotFound();

      return Ok(sitecoreInfo.ToPackageModel());
    }

    [HttpGet]
    [Route("{sitecoreVersion}/modules/{moduleName}/{moduleVersion}")]
    public async Task<IHttpActionResult> GetModulePackagesAsync(string sitecoreVersion, string moduleName, string moduleVersion)
    {
      var parsedSitecoreVersion = SitecoreVersionInfo.Parse(sitecoreVersion);
      var parsedModuleVersion = SitecoreVersionInfo.Parse(moduleVersion);
      var packages = await _packageService.GetModuleUpdatesAsync(moduleName, parsedSitecoreVersion, parsedModuleVersion).ConfigureAwait(false);

      // A null list from the service becomes an empty collection, so the client gets 200 with an
      // empty array rather than 404.
      if (packages == null)
      {
        return Ok(new List<Package>().AsEnumerable());
      }

      return Ok(packages.Select(x => x.ToPackageModel()));
    }

    [HttpGet]
    [Route("{sitecoreVersion}/platforms")]
    public async Task<IHttpActionResult> GetPlatformPackagesAsync(string sitecoreVersion)
    {
      var parsedSitecoreVersion = SitecoreVersionInfo.Parse(sitecoreVersion);
      var packages = await _packageService.GetPlatformUpdatesAsync("platform", parsedSitecoreVersion).ConfigureAwait(false);

      if (packages == null)
      {
        return Ok(new List<Package>().AsEnumerable());
      }

      return Ok(packages.Select(x => x.ToPackageModel()));
    }

    [HttpGet]
    [Route("{sitecoreVersion}/modules/{moduleName}/{moduleVersion}/{packageVersion}")]
    public async Task<IHttpActionResult> GetModulePackageAsync(string sitecoreVersion, string moduleName, string moduleVersion, string packageVersion)
    {
      var parsedSitecoreVersion = SitecoreVersionInfo.Parse(sitecoreVersion);
      var parsedModuleVersion = SitecoreVersionInfo.Parse(moduleVersion);
      // Here the requested package version is parsed as a SitecoreVersionInfo, whereas
      // HotfixesController parses package versions with PackageVersionInfo.
      var parsedPackageVersion = SitecoreVersionInfo.Parse(packageVersion);
      var moduleInfo = await _packageService.GetModuleUpdateAsync(moduleName, parsedSitecoreVersion, parsedModuleVersion, parsedPackageVersion).ConfigureAwait(false);

      if (moduleInfo == null)
        return NotFound();

      return Ok(moduleInfo.ToPackageModel());
    }

    [HttpGet]
    [Route("{sitecoreVersion}/platforms/{packageVersion}")]
    public async Task<IHttpActionResult> GetPlatformPackageAsync(string sitecoreVersion, string packageVersion)
    {
      var parsedSitecoreVersion = SitecoreVersionInfo.Parse(sitecoreVersion);
      var parsedPackageVersion = SitecoreVersionInfo.Parse(packageVersion);
      var sitecoreInfo = await _packageService.GetPlatformUpdateAsync("platform", parsedSitecoreVersion, parsedPackageVersion).ConfigureAwait(false);

      if (sitecoreInfo == null)
        return NotFound();

      return Ok(sitecoreInfo.ToPackageModel());
    }
  }
}
