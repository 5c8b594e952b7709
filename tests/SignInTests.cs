/*
 * Starts the service with RequiredAuthorization on, together with a separate sign-on process run
 * under mono, and checks the token endpoint, the bearer check on downloads and the TLS check.
 * xUnit builds one SignInService for the SignInTests class and disposes it after the last test, so
 * all these tests share one host and one sign-on process.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.ServiceModel.Configuration;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The service with RequiredAuthorization on, beside the sign-in stand-in at the endpoint that
  /// App.config names, which knows one user.
  /// </summary>
  public sealed class SignInService : TestService
  {
    private readonly Process _signOn;

    public SignInService() : base(FileSystemService.Roots.Concat(new[] { "RequiredAuthorization=true" }).ToArray())
    {
      // The sign-on process is told to listen at the address of the first client endpoint in the
      // system.serviceModel section.
      var address = ((ClientSection)ConfigurationManager.GetSection("system.serviceModel/client")).Endpoints[0].Address;
      // The arguments are the executable path, that address, the logon and password from
      // appSettings, and one user=password pair naming the user it knows.
      _signOn = Process.Start(new ProcessStartInfo("mono", string.Join(" ", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SignOn.exe"), address,
        ConfigurationManager.AppSettings["SsoServiceLogOn"], ConfigurationManager.AppSettings["SsoServicePassword"], "user@example.com=secret")) { UseShellExecute = false });
      // Blocks until the endpoint accepts connections, so no test asks for a token before the
      // process is up.
      WaitForPort(address.Port);
    }

    public static void WaitForPort(int port)
    {
      // Makes up to 300 tries 100 ms apart, about 30 seconds in all; if none connects, the method
      // returns without throwing.
      for (int i = 0; i < 300; i++)
      {
        try
        {
          new TcpClient("127.0.0.1", port).Close();
          return;
        }
        catch (SocketException)
        {
          Thread.Sleep(100);
        }
      }
    }

    public async Task<HttpResponseMessage> TokenAsync(string userName, string password)
    {
      return await Client.PostAsync("token", new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = userName, ["password"] = password }));
    }

    public override void Dispose()
    {
      // The external process is killed first, since disposing the base only stops the in-domain
      // host.
      _signOn.Kill();
      base.Dispose();
    }
  }

  public class SignInTests : IClassFixture<SignInService>
  {
    private readonly SignInService _service;

    public SignInTests(SignInService service)
    {
      _service = service;
    }

    [Fact]
    public async Task TokenIsGrantedOnlyToAUserThatTheSignInServiceLogsIn()
    {
      var granted = JObject.Parse(await (await _service.TokenAsync("user@example.com", "secret")).Content.ReadAsStringAsync());
      Assert.Equal("bearer", (string)granted["token_type"]);
      Assert.False(string.IsNullOrEmpty((string)granted["access_token"]));

      // A wrong password yields 400 with error invalid_grant rather than 401.
      var refused = await _service.TokenAsync("user@example.com", "wrong");
      Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
      Assert.Equal("invalid_grant", (string)JObject.Parse(await refused.Content.ReadAsStringAsync())["error"]);
    }

    [Fact]
    public async Task DownloadsNeedABearerTokenWhileLookupsStayOpen()
    {
      const string download = "api/download/hotfixes/platforms/9.1.0/1.10";
      await _service.GetStringAsync(download, HttpStatusCode.Unauthorized);
      await _service.GetStringAsync("api/hotfixes/platforms/9.1.0");

      var token = (string)JObject.Parse(await (await _service.TokenAsync("user@example.com", "secret")).Content.ReadAsStringAsync())["access_token"];
      var request = new HttpRequestMessage(HttpMethod.Get, download);
      // Appending a character keeps the header well formed but breaks the token, so a 401 here
      // shows the token is checked and not just required to be present.
      request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token + "x");
      Assert.Equal(HttpStatusCode.Unauthorized, (await _service.Client.SendAsync(request)).StatusCode);
      // A fresh message is needed because HttpClient refuses to send the same HttpRequestMessage
      // twice.
      request = new HttpRequestMessage(HttpMethod.Get, download);
      request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
      Assert.Equal(HttpStatusCode.OK, (await _service.Client.SendAsync(request)).StatusCode);
    }

    [Fact]
    public async Task PlainHttpIsRefusedWhenTlsIsRequired()
    {
      // This test starts its own host with only RequireTls set, over the plain http address that
      // TestService uses, and the using block disposes it.
      using (var service = new TestService("RequireTls=true"))
      {
        var response = await service.Client.GetAsync("api/hotfixes/platforms/9.1.0");
        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        Assert.Equal("SSL is required.", response.ReasonPhrase);
        Assert.Equal("HTTP Error 403 - Forbidden. SSL is required.", await response.Content.ReadAsStringAsync());
      }
    }
  }
}
