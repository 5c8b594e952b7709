/*
 * Builds one package-data tree in a temporary folder and runs the service over it as an xUnit
 * class fixture, so the tests in FileSystemTests share one service instance. The static
 * constructor seeds the tree once, before any instance starts the service. The tests cover version
 * listings, latest and exact lookups, and zip downloads for hotfixes and updates under api-version
 * 1.0 and 2.0. They also cover the status codes for malformed input, broken data and packages that
 * do not exist.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Sitecore.PackageManagementService.Web.ActionResults;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The service with the file-system repository over a PackageData folder of its own.
  /// </summary>
  public sealed class FileSystemService : TestService
  {
    /// <summary>
    /// Set once per process; the static constructor fills it before any FileSystemService is built,
    /// so every instance sees the same tree.
    /// </summary>
    private static readonly string Root = TempFolder();

    public static readonly string[] Roots = { "HotfixesRoot=" + Root + "/Hotfixes", "UpdatesRoot=" + Root + "/Updates" };

    static FileSystemService()
    {
      // Folder names run against version order ("second" holds 1.10, "first" holds 1.2), so the
      // expected 1.2.0,1.10.0 listing can only come from sorting by version.
      Write("Hotfixes/platform/9.1.0/second", "Platform", "1.10", "hotfix 1.10");
      Write("Hotfixes/platform/9.1.0/first", "Platform", "1.2", "hotfix 1.2");
      Write("Hotfixes/SXA/1.8.0/only", "SXA", "1", "sxa hotfix");
      Write("Updates/9.1.0/platform/a", "Platform", "9.1.2", "platform update");
      Write("Updates/9.1.0/platform/b", "Platform", "9.1.10", "platform update 9.1.10");
      Write("Updates/9.1.0/xp/a", "XP", "9.1.3", "xp update");
      Write("Updates/9.1.0/SXA/1.8.0/a", "SXA", "1.9", "sxa update");
      // A package.json cut off before its closing brace, so the 9.0.0 hotfix lookup meets
      // unparsable data and is expected to answer 400.
      Directory.CreateDirectory(Path.Combine(Root, "Hotfixes/platform/9.0.0/broken"));
      File.WriteAllText(Path.Combine(Root, "Hotfixes/platform/9.0.0/broken/package.json"), "{\"productName\": \"Platform\"");
      // A package with no package.update file; its download is expected to answer 400.
      Write("Hotfixes/platform/9.2.0/empty", "Platform", "1.0", null);
    }

    public FileSystemService() : base(Roots)
    {
    }

    /// <summary>
    /// CreateDirectory makes any missing parents and returns the folder if it already exists, so
    /// nested and repeated calls work. A null packageFile writes only package.json.
    /// </summary>
    public static void Write(string folder, string productName, string version, string packageFile)
    {
      var path = Directory.CreateDirectory(Path.Combine(Root, folder)).FullName;
      File.WriteAllText(Path.Combine(path, "package.json"), new JObject { ["productName"] = productName, ["version"] = version }.ToString());
      if (packageFile != null)
      {
        File.WriteAllText(Path.Combine(path, "package.update"), packageFile);
      }
    }
  }

  public class FileSystemTests : IClassFixture<FileSystemService>
  {
    private readonly FileSystemService _service;

    public FileSystemTests(FileSystemService service)
    {
      _service = service;
    }

    [Fact]
    public async Task HotfixLookupsListInVersionOrderAndPickLatestAndExact()
    {
      Assert.Equal("1.2.0,1.10.0", await _service.VersionsAsync("api/hotfixes/platforms/9.1.0"));
      Assert.Equal("1.10.0", await _service.VersionsAsync("api/hotfixes/platforms/9.1.0/latest"));
      Assert.Equal("1.2.0", await _service.VersionsAsync("api/hotfixes/platforms/9.1.0/1.2"));
      // Short versions are widened: 1.8 finds the 1.8.0 folder, and the stored "1" is reported as
      // 1.0.0.
      Assert.Equal("1.0.0", await _service.VersionsAsync("api/hotfixes/modules/SXA/1.8/latest"));
      Assert.Equal("1.0.0", await _service.VersionsAsync("api/hotfixes/modules/SXA/1.8.0/1"));
      Assert.Equal("1.0.0", await _service.VersionsAsync("api/hotfixes/modules/SXA/1.8.0"));
      // Under api-version 2.0 the product name (platform) sits in the path where V1 has its fixed
      // platforms segment.
      Assert.Equal("1.2.0,1.10.0", await _service.VersionsAsync("api/hotfixes/platform/9.1?api-version=2.0"));
      Assert.Equal("1.10.0", await _service.VersionsAsync("api/hotfixes/platform/9.1/latest?api-version=2.0"));
      Assert.Equal("1.10.0", await _service.VersionsAsync("api/hotfixes/platform/9.1.0/1.10?api-version=2.0"));
    }

    [Fact]
    public async Task UpdateLookupsListInVersionOrderAndPickLatestAndExact()
    {
      // 9.1.10 follows 9.1.2 because the third parts are compared as numbers.
      Assert.Equal("9.1.2,9.1.10", await _service.VersionsAsync("api/updates/9.1.0/platforms"));
      Assert.Equal("9.1.10", await _service.VersionsAsync("api/updates/9.1/platforms/latest"));
      Assert.Equal("9.1.2", await _service.VersionsAsync("api/updates/9.1.0/platforms/9.1.2"));
      Assert.Equal("1.9.0", await _service.VersionsAsync("api/updates/9.1.0/modules/SXA/1.8.0"));
      Assert.Equal("1.9.0", await _service.VersionsAsync("api/updates/9.1.0/modules/SXA/1.8.0/latest"));
      Assert.Equal("1.9.0", await _service.VersionsAsync("api/updates/9.1.0/modules/SXA/1.8.0/1.9"));
      Assert.Equal("9.1.3", await _service.VersionsAsync("api/updates/9.1.0/xp?api-version=2.0"));
      Assert.Equal("9.1.3", await _service.VersionsAsync("api/updates/9.1.0/xp/latest?api-version=2.0"));
      Assert.Equal("9.1.3", await _service.VersionsAsync("api/updates/9.1.0/xp/9.1.3?api-version=2.0"));
      Assert.Equal("1.9.0", await _service.VersionsAsync("api/updates/9.1.0/modules/SXA/1.8.0/1.9.0?api-version=2.0"));
    }

    [Fact]
    public async Task HotfixDownloadsAreZipsOfThePackage()
    {
      await _service.AssertDownloadAsync("api/download/hotfixes/platforms/9.1.0/1.10", "Platform 1.10.0", "hotfix 1.10");
      // Asking for 1.0 finds the package stored as "1"; the expected name carries the widened
      // 1.0.0.
      await _service.AssertDownloadAsync("api/download/hotfixes/modules/SXA/1.8.0/1.0", "SXA 1.0.0", "sxa hotfix");
      await _service.AssertDownloadAsync("api/download/hotfixes/platform/9.1.0/1.2?api-version=2.0", "Platform 1.2.0", "hotfix 1.2");

      // The download result disposes the boxed stream once it has sent it.
      var box = new MemoryStream(new byte[] { 1 });
      await new OkFileDownloadResult(new HttpRequestMessage(), box, "application/octet-stream", "box").ExecuteAsync(CancellationToken.None);
      // A disposed MemoryStream reports CanRead as false, which is how the disposal is observed.
      Assert.False(box.CanRead);
    }

    [Fact]
    public async Task UpdateDownloadsAreZipsOfThePackage()
    {
      await _service.AssertDownloadAsync("api/download/updates/9.1.0/platforms/9.1.10", "Platform 9.1.10", "platform update 9.1.10");
      await _service.AssertDownloadAsync("api/download/updates/9.1.0/modules/SXA/1.8.0/1.9.0", "SXA 1.9.0", "sxa update");
      await _service.AssertDownloadAsync("api/download/updates/9.1.0/xp/9.1.3?api-version=2.0", "XP 9.1.3", "xp update");
      await _service.AssertDownloadAsync("api/download/updates/9.1.0/modules/SXA/1.8.0/1.9?api-version=2.0", "SXA 1.9.0", "sxa update");
    }

    [Fact]
    public async Task ApiVersionPicksTheControllerAndAnUnknownOneIsRefused()
    {
      // Without api-version, "platforms" is V1's literal; with 2.0 it is V2's product name.
      Assert.Equal("1.2.0,1.10.0", await _service.VersionsAsync("api/hotfixes/platforms/9.1.0"));
      Assert.Equal(string.Empty, await _service.VersionsAsync("api/hotfixes/platforms/9.1.0?api-version=2.0"));
      // An api-version that no route declares is expected to be refused with 400 rather than fall
      // back to 1.0.
      await _service.GetStringAsync("api/hotfixes/platforms/9.1.0?api-version=3.0", HttpStatusCode.BadRequest);
      // Without api-version the request is taken as 1.0, whose route has no singular platform
      // segment, so this too answers 400.
      await _service.GetStringAsync("api/hotfixes/platform/9.1.0", HttpStatusCode.BadRequest);
    }

    [Fact]
    public async Task ErrorsAnswer400ForBadInputAndData_404OrEmptyForNothingFound()
    {
      // A single-part product version such as 9 is rejected with 400.
      await _service.GetStringAsync("api/updates/9/platforms", HttpStatusCode.BadRequest);
      await _service.GetStringAsync("api/hotfixes/platforms/9.1.x", HttpStatusCode.BadRequest);
      // The 9.1.x failure is also expected in the service log with this message.
      Assert.Contains("Error: Invalid package version string.", _service.Log);
      // Data faults answer 400: 9.0.0 holds the truncated package.json, and 9.2.0 holds a package
      // without package.update.
      await _service.GetStringAsync("api/hotfixes/platforms/9.0.0", HttpStatusCode.BadRequest);
      await _service.GetStringAsync("api/download/hotfixes/platforms/9.2.0/1.0", HttpStatusCode.BadRequest);
      // Versions that exist nowhere give 404: 1.3 is neither 1.2 nor 1.10, and 9.1.3 is an xp
      // update, not a platform one.
      await _service.GetStringAsync("api/hotfixes/platforms/9.1.0/1.3", HttpStatusCode.NotFound);
      await _service.GetStringAsync("api/download/updates/9.1.0/platforms/9.1.3", HttpStatusCode.NotFound);
      // A base version with no folder is not an error; it answers with an empty JSON array.
      Assert.Equal("[]", await _service.GetStringAsync("api/updates/8.2.0/platforms"));
    }
  }
}
