/*
 * Serves read-only GET endpoints under api/hotfixes (API version 1.0) that look up hotfix packages
 * for a named module or for the platform through the injected PackageService. Each action parses
 * its version route segments and calls one of three service lookups: latest hotfix, all hotfixes,
 * or one hotfix by package version. It maps every result to the Package web model with
 * ToPackageModel. Platform routes reuse the same lookups with the fixed name in Platform. A null
 * single result becomes 404, while a null list becomes an empty 200 response.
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
  [RoutePrefix("api/hotfixes")]
  public class HotfixesController : ApiController
  {
    /// <summary>
    /// Passed to the service in place of a module name by every platforms route, so platform
    /// hotfixes are looked up the same way as a module with this name.
    /// </summary>
    public const string Platform = "platform";
    private readonly PackageService _packageService;

    public HotfixesController(PackageService packageService)
    {
      _packageService = packageService;
    }

    /// <summary>
    /// Web API attribute routing ranks the literal "latest" segment ahead of the parameter route
    /// further down, so a request ending in /latest reaches this action rather than
    /// GetModulePackageAsync with "latest" as the package version.
    /// </summary>
    [HttpGet]
    [Route("modules/{moduleName}/{moduleVersion}/latest")]
    public async Task<IHttpActionResult> GetLatestModulePackageAsync(string moduleName, string moduleVersion)
    {
      var parsedModuleVersion = PackageVersionInfo.Parse(moduleVersion);
      var moduleInfo = await _packageService.GetLatestHotfixAsync(moduleName, parsedModuleVersion);

      if (moduleInfo == null)
        return NotFound();

      return Ok(moduleInfo.ToPackageModel());
    }

    [HttpGet]
    [Route("platforms/{sitecoreVersion}/latest")]
    public async Task<IHttpActionResult> GetLatestPlatformPackageAsync(string sitecoreVersion)
    {
      var parsedSitecoreVersion = PackageVersionInfo.Parse(sitecoreVersion);
      var sitecoreInfo = await _packageService.GetLatestHotfixAsync(Platform, parsedSitecoreVersion);

      if (sitecoreInfo == null)
        return NotFound();

      return Ok(sitecoreInfo.ToPackageModel());
    }

    [HttpGet]
    [Route("modules/{packageName}/{packageVersion}")]
    public async Task<IHttpActionResult> GetModulePackagesAsync(string packageName, string packageVersion)
    {
      var parsedPackageVersion = PackageVersionInfo.Parse(packageVersion);
      var packages = await _packageService.GetHotfixesAsync(packageName, parsedPackageVersion);

      // A null from the service is turned into an empty collection, so a module with no hotfixes
      // gets 200 with an empty array instead of 404.
      if (packages == null)
      {
        return Ok(new List<Package>().AsEnumerable());
      }

      return Ok(packages.Select(x => x.ToPackageModel()));
    }

    [HttpGet]
    [Route("platforms/{sitecoreVersion}")]
    public async Task<IHttpActionResult> GetPlatformPackagesAsync(string sitecoreVersion)
    {
      var parsedSitecoreVersion = PackageVersionInfo.Parse(sitecoreVersion);
      var packages = await _packageService.GetHotfixesAsync(Platform, parsedSitecoreVersion);

      if (packages == null)
      {
        return Ok(new List<Package>().AsEnumerable());
      }

      return Ok(packages.Select(x => x.ToPackageModel()));
    }

    [HttpGet]
    [Route("modules/{moduleName}/{moduleVersion}/{packageVersion}")]
    public async Task<IHttpActionResult> GetModulePackageAsync(string moduleName, string moduleVersion, string packageVersion)
    {
      // Unlike the latest and list routes, the module version here is parsed as a
      // SitecoreVersionInfo, while the hotfix's own version is a PackageVersionInfo;
      // GetHotfixAsync receives both.
      var parsedModuleVersion = SitecoreVersionInfo.Parse(moduleVersion);
      var parsedPackageVersion = PackageVersionInfo.Parse(packageVersion);
      var moduleInfo = await _packageService.GetHotfixAsync(moduleName, parsedModuleVersion, parsedPackageVersion);

      if (moduleInfo == null)
        return NotFound();

      return Ok(moduleInfo.ToPackageModel());
    }

    [HttpGet]
    [Route("platforms/{sitecoreVersion}/{packageVersion}")]
    public async Task<IHttpActionResult> GetPlatformPackageAsync(string sitecoreVersion, string packageVersion)
    {
      var parsedSitecoreVersion = SitecoreVersionInfo.Parse(sitecoreVersion);
      var parsedPackageVersion = PackageVersionInfo.Parse(packageVersion);
      var sitecoreInfo = await _packageService.GetHotfixAsync(Platform, parsedSitecoreVersion, parsedPackageVersion);

      if (sitecoreInfo == null)
        return NotFound();

      return Ok(sitecoreInfo.ToPackageModel());
    }
  }
}
