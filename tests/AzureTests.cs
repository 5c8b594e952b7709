/*
 * Starts a blob emulator on a free loopback port and seeds one container with package.json and
 * package file blobs. It then runs the service against that container through its Azure blob
 * repository and checks lookups, a download and error answers against the seeded data. The
 * emulator process is killed in the finally block whatever the outcome.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The Azure provider against Azurite (from node_modules), started on a free loopback port.
  /// </summary>
  public class AzureTests
  {
    [Fact]
    public async Task LookupsAndDownloadsAnswerFromBlobs()
    {
      var root = AppDomain.CurrentDomain.BaseDirectory;
      // Climbs from the test binaries' folder until it finds one holding node_modules. TrimEnd
      // matters: Path.GetDirectoryName("/repo/bin/") gives "/repo/bin", so without the trim the
      // loop would not move up.
      while (!Directory.Exists(Path.Combine(root, "node_modules")))
      {
        root = Path.GetDirectoryName(root.TrimEnd('/'));
      }

      var port = TestService.FreePort();
      var azurite = Process.Start(new ProcessStartInfo(Path.Combine(root, "node_modules/.bin/azurite-blob"),
        "--blobHost 127.0.0.1 --blobPort " + port + " --location " + TestService.TempFolder() + " --silent") { UseShellExecute = false });
      try
      {
        SignInService.WaitForPort(port);
        // Azurite's well-known development account.
        var connectionString = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;BlobEndpoint=http://127.0.0.1:" + port + "/devstoreaccount1;";
        var container = CloudStorageAccount.Parse(connectionString).CreateCloudBlobClient().GetContainerReference("packagedata");
        await container.CreateAsync();
        foreach (var blob in new[]
        {
          new[] { "Hotfixes/platform/9.1.0/a/package.json", "{\"productName\": \"Platform\", \"version\": \"1.10\"}" },
          new[] { "Hotfixes/platform/9.1.0/b/package.json", "{\"productName\": \"Platform\", \"version\": \"1.2\"}" },
          new[] { "Updates/9.1.0/platform/a/package.json", "{\"productName\": \"Platform\", \"version\": \"9.1.1\"}" },
          new[] { "Updates/9.1.0/platform/a/package.update", "update from a blob" },
          new[] { "Hotfixes/platform/9.0.0/a/package.json", "{\"version\": \"1.0\"}" },
        })
        {
          await container.GetBlockBlobReference(blob[0]).UploadTextAsync(blob[1]);
        }

        using (var service = new TestService("PackageRepositoryProvider=Sitecore.PackageManagementService.AzureStorageProvider.Repositories.AzureBlobRepository", "AzureStorage=" + connectionString))
        {
          // 1.10 is listed after 1.2, so the order is numeric rather than by string, and each
          // version is widened to three parts.
          Assert.Equal("1.2.0,1.10.0", await service.VersionsAsync("api/hotfixes/platforms/9.1.0"));
          Assert.Equal("9.1.1", await service.VersionsAsync("api/updates/9.1.0/platforms/latest"));
          await service.AssertDownloadAsync("api/download/updates/9.1.0/platforms/9.1.1", "Platform 9.1.1", "update from a blob");
          // The 9.0.0 blob is the one whose package.json lacks productName, and the service is
          // expected to answer it with 400. 8.0.0 has no blobs at all and gives an empty JSON
          // array.
          await service.GetStringAsync("api/hotfixes/platforms/9.0.0", HttpStatusCode.BadRequest);
          Assert.Equal("[]", await service.GetStringAsync("api/hotfixes/platforms/8.0.0"));
        }
      }
      finally
      {
        // Killed in finally so the emulator process does not outlive a failed assertion.
        azurite.Kill();
      }
    }
  }
}
