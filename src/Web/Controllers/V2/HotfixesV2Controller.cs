/*
 * Returns hotfix metadata rather than files for API version 2.0, converting each package found by
 * PackageService into a Models.Package through ToPackageModel. It offers three lookups: the latest
 * hotfix for a name and package version, all hotfixes for that pair, and one hotfix pinned to a
 * Sitecore version. The single-package lookups answer 404 when nothing is found. The list lookup
 * answers 200 with an empty array instead.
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
    [RoutePrefix("api/hotfixes")]
    public class HotfixesV2Controller : ApiController
    {
        private readonly PackageService _packageService;
        
        public HotfixesV2Controller(PackageService packageService)
        {
            _packageService = packageService;
        }
               
        /// <summary>
        /// This route has the same segment count as the one on GetPackageAsync. Web API attribute
        /// routing ranks a literal segment ahead of a parameter, so a path ending in "latest" is
        /// sent here.
        /// </summary>
        [HttpGet, Route("{packageName}/{packageVersion}/latest")]
        public async Task<IHttpActionResult> GetLatestPackageAsync(string packageName, string packageVersion)
        {
            var v = PackageVersionInfo.Parse(packageVersion);

            var package = await _packageService.GetLatestHotfixAsync(packageName, v);
            
            if (package == null)
                return NotFound();

            return Ok(package.ToPackageModel());
        }

        [HttpGet, Route("{packageName}/{packageVersion}")]
        public async Task<IHttpActionResult> GetPackagesAsync(string packageName, string packageVersion)
        {
            var v = PackageVersionInfo.Parse(packageVersion);

            var packages = await _packageService.GetHotfixesAsync(packageName, v);

            // A null result becomes an empty array rather than 404, so a client can treat "no
            // hotfixes" like any other list.
            if (packages == null)
                return Ok(Enumerable.Empty<Models.Package>());

            // Select is lazy, so the ToPackageModel projection runs when the response content is
            // serialized, not here.
            return Ok(packages.Select(x => x.ToPackageModel()));
        }

        [HttpGet, Route("{packageName}/{sitecoreVersion}/{packageVersion}")]
        public async Task<IHttpActionResult> GetPackageAsync(string packageName, string sitecoreVersion, string packageVersion)
        {
            var sc = SitecoreVersionInfo.Parse(sitecoreVersion);
            var v = PackageVersionInfo.Parse(packageVersion);

            // Unlike the latest lookup, this one also narrows by the parsed Sitecore version.
            var package = await _packageService.GetHotfixAsync(packageName, sc, v);

            if (package == null)
                return NotFound();

            return Ok(package.ToPackageModel());
        }
    }
}
