/*
 * Hosts the service in an AppDomain of its own so that each instance can run under different
 * settings. The constructor rewrites a copy of the test config, saves it to a temp file and gives
 * it to a new domain. A Host created inside that domain starts the OWIN app on a free loopback
 * port, and its URL becomes the HttpClient base address. Dispose stops the app before unloading
 * the domain.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Microsoft.Owin.Hosting;
using Sitecore.PackageManagementService.Web;
using Xunit;

namespace Tests
{
  /// <summary>
  /// Runs the service's Startup on a free loopback port in an AppDomain of its own, whose config
  /// is the service's App.config with the given "key=value" settings changed.
  /// </summary>
  public class TestService : IDisposable
  {
    private readonly AppDomain _domain;
    private readonly Host _host;

    public TestService(params string[] settings)
    {
      var config = XDocument.Load(typeof(TestService).Assembly.Location + ".config");
      // Splitting with a limit of two keeps any later equals signs in the value, so a=b=c sets a
      // to b=c.
      foreach (var setting in settings.Select(s => s.Split(new[] { '=' }, 2)))
      {
        // Matches an appSettings key or a connection string name; Single throws when no element or
        // more than one matches.
        var add = config.Descendants("add").Single(a => (string)a.Attribute("key") == setting[0] || (string)a.Attribute("name") == setting[0]);
        // appSettings entries hold their value in value, connection strings in connectionString.
        add.SetAttributeValue(add.Attribute("key") != null ? "value" : "connectionString", setting[1]);
      }

      var file = Path.GetTempFileName();
      config.Save(file);
      _domain = AppDomain.CreateDomain("service", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = file });
      // Host derives from MarshalByRefObject, so this is a proxy and its calls run inside the new
      // domain.
      _host = (Host)_domain.CreateInstanceAndUnwrap(typeof(Host).Assembly.FullName, typeof(Host).FullName);
      Client = new HttpClient { BaseAddress = new Uri(_host.Start(FreePort())) };
    }

    public HttpClient Client { get; }

    public string Log => _host.Log;

    public static int FreePort()
    {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      // Port 0 lets the OS pick a free port, which is read back and released for the host to bind.
      var port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }

    public static string TempFolder()
    {
      return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
    }

    public async Task<string> GetStringAsync(string path, HttpStatusCode expected = HttpStatusCode.OK)
    {
      using (var response = await Client.GetAsync(path))
      {
        Assert.Equal(expected, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
      }
    }

    /// <summary>
    /// For an array the Version fields are comma-joined in order, such as 1.9,1.10; for an object
    /// it returns its single Version.
    /// </summary>
    public async Task<string> VersionsAsync(string path)
    {
      var json = JToken.Parse(await GetStringAsync(path));
      return json is JArray ? string.Join(",", json.Select(x => (string)x["Version"])) : (string)json["Version"];
    }

    /// <summary>
    /// Checks a download: an attachment named "{ProductName} {Version}" holding the package file
    /// and the metadata file.
    /// </summary>
    public async Task AssertDownloadAsync(string path, string fileName, string packageFile)
    {
      using (var response = await Client.GetAsync(path))
      {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("application/octet-stream", response.Content.Headers.ContentType.MediaType);
        Assert.Equal(fileName, response.Content.Headers.ContentDisposition.FileName.Trim('"'));
        using (var zip = new ZipArchive(await response.Content.ReadAsStreamAsync()))
        {
          // Entry names are sorted so the check ignores their order in the archive.
          Assert.Equal(new[] { "package.json", "package.update" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
          Assert.Equal(packageFile, new StreamReader(zip.GetEntry("package.update").Open()).ReadToEnd());
        }
      }
    }

    public virtual void Dispose()
    {
      // The app is stopped while its domain is still loaded, because unloading first would leave
      // the proxy unusable.
      _host.Dispose();
      AppDomain.Unload(_domain);
    }

    private class Host : MarshalByRefObject, IDisposable
    {
      private readonly StringWriter _log = new StringWriter();
      private IDisposable _app;

      public string Log => _log.ToString();

      public string Start(int port)
      {
        // Console is per domain, so this captures only the service's error output, and the writer
        // is synchronized because concurrent requests may write to it.
        Console.SetError(TextWriter.Synchronized(_log));
        var url = "http://127.0.0.1:" + port + "/";
        _app = WebApp.Start<Startup>(url);
        return url;
      }

      public void Dispose()
      {
        _app.Dispose();
      }
    }
  }
}
