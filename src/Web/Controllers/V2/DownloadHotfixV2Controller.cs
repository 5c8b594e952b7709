/*
 * Serves one hotfix package as a file download for API version 2.0, behind ConfigurableAuthorize.
 * The three route strings are parsed into version objects, and PackageService looks the hotfix up.
 * A missing package ends the request with 404. A found one is passed to PackageBoxService, and the
 * result is streamed back as an octet-stream attachment named after the package.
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
    [RoutePrefix("api/download/hotfixes")]
    [ConfigurableAuthorize]
    public class DownloadHotfixV2Controller : ApiController
    {
        private readonly PackageService _packageService;
        private readonly PackageBoxService _packageBoxService;

        public DownloadHotfixV2Controller(PackageService packageService, PackageBoxService packageBoxService)
        {
            _packageService = packageService;
            _packageBoxService = packageBoxService;
        }

        [Route("{packageName}/{sitecoreVersion}/{packageVersion}")]
        public async Task<IHttpActionResult> GetPackageAsync(string packageName, string sitecoreVersion, string packageVersion)
        {
            // Parsing happens before any lookup, so a malformed version string fails here and
            // never reaches the service.
            var sc = SitecoreVersionInfo.Parse(sitecoreVersion);
            var v = PackageVersionInfo.Parse(packageVersion);

            var package = await _packageService.GetHotfixAsync(packageName, sc, v).ConfigureAwait(false);

            if (package == null)
                return NotFound();

            // do NOT use suspiciuos name because it gets blocked by Cloudflare and request won't be allowed to reach WebApplication 
            var pizzaBox = await _packageBoxService.BoxAsync(package);

            // The download name is "ProductName Version", for example "Hotfix 1.0", and any
            // culture-sensitive formatting in it uses the invariant culture, so the name does not
            // depend on the server locale.
            return new OkFileDownloadResult(Request, pizzaBox, "application/octet-stream", FormattableString.Invariant($"{package.ProductName} {package.Version}"));
        }
    }
}
