/*
 * Serves platform and module update packages as file downloads for API version 2.0, behind
 * ConfigurableAuthorize. Both actions take the same path: parse the version segments, ask
 * PackageService for the matching update, and answer 404 when it returns null. Otherwise the
 * package goes through PackageBoxService, and the result is streamed as an octet-stream attachment
 * named "ProductName Version". The routes differ in shape: the module route has five segments
 * after the prefix, including a literal "modules", while the platform route has three.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Sitecore.PackageManagementService.Abstractions.Services;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.Web.ActionResults;
using Sitecore.PackageManagementService.Web.Filters;
using Microsoft.Web.Http;

namespace Sitecore.PackageManagementService.Web.Controllers.V2
{
    [ApiVersion("2.0")]
    [RoutePrefix("api/download/updates")]
    [ConfigurableAuthorize]
    public class DownloadUpdateV2Controller : ApiController
    {
        private readonly PackageService _packageService;
        private readonly PackageBoxService _packageBoxService;

        public DownloadUpdateV2Controller(PackageService packageService, PackageBoxService packageBoxService)
        {
            _packageService = packageService;
            _packageBoxService = packageBoxService;
        }

        /// <summary>
        /// Example: api/download/updates/9.0/modules/mymodule/1.7/1.0 binds sitecoreVersion 9.0,
        /// moduleName mymodule, moduleVersion 1.7 and packageVersion 1.0.
        /// </summary>
        [Route("{sitecoreVersion}/modules/{moduleName}/{moduleVersion}/{packageVersion}")]
        public async Task<IHttpActionResult> GetModulePackageAsync(string sitecoreVersion, string moduleName, string moduleVersion, string packageVersion)
        {
            var sc = SitecoreVersionInfo.Parse(sitecoreVersion);
            // All three version segments here go through SitecoreVersionInfo.Parse, so the module
            // and package versions must be in the format that parser accepts.
            var vm = SitecoreVersionInfo.Parse(moduleVersion);
            var vp = SitecoreVersionInfo.Parse(packageVersion);

            // The module name goes to the lookup as it arrives from the URL, unparsed.
            var package = await _packageService.GetModuleUpdateAsync(moduleName, sc, vm, vp);

            if (package == null)
                return NotFound();

            // do NOT use suspiciuos name because it gets blocked by Cloudflare and request won't be allowed to reach WebApplication 
            var pizzaBox = await _packageBoxService.BoxAsync(package);

            return new OkFileDownloadResult(Request, pizzaBox, "application/octet-stream", FormattableString.Invariant($"{package.ProductName} {package.Version}"));
        }

        /// <summary>
        /// This route has only three segments after the prefix, so a module URL, with its extra
        /// segments, never matches here.
        /// </summary>
        [Route("{sitecoreVersion}/{platformGroup}/{packageVersion}")]
        public async Task<IHttpActionResult> GetPlatformPackageAsync(string sitecoreVersion, string platformGroup, string packageVersion)
        {
            var sc = SitecoreVersionInfo.Parse(sitecoreVersion);
            var vp = SitecoreVersionInfo.Parse(packageVersion);

            // platformGroup is passed through unparsed as the lookup key, next to the two parsed
            // versions.
            var package = await _packageService.GetPlatformUpdateAsync(platformGroup, sc, vp);

            if(package == null)
                return NotFound();

            // do NOT use suspiciuos name because it gets blocked by Cloudflare and request won't be allowed to reach WebApplication 
            var pizzaBox = await _packageBoxService.BoxAsync(package);

            return new OkFileDownloadResult(Request, pizzaBox, "application/octet-stream", FormattableString.Invariant($"{package.ProductName} {package.Version}"));
        }
    }
}
