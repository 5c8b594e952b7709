// Stand-in for Microsoft.Owin.Hosting and its HttpListener server, which no registry here serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Owin;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Microsoft.Owin.Hosting
{
  public static class WebApp
  {
    /// <summary>
    /// Builds the pipeline with TStartup.Configuration(IAppBuilder) and serves it on url until the
    /// result is disposed.
    /// </summary>
    public static IDisposable Start<TStartup>(string url) where TStartup : new()
    {
      var builder = new AppBuilder();
      typeof(TStartup).GetMethod("Configuration").Invoke(new TStartup(), new object[] { builder });
      var app = builder.Build();

      var listener = new HttpListener();
      listener.Prefixes.Add(url);
      listener.Start();
      Task.Run(async () =>
      {
        while (listener.IsListening)
        {
          HttpListenerContext context;
          try
          {
            context = await listener.GetContextAsync().ConfigureAwait(false);
          }
          catch (Exception) when (!listener.IsListening)
          {
            return;
          }

          _ = Task.Run(() => ServeAsync(app, context));
        }
      });
      return listener;
    }

    private static async Task ServeAsync(AppFunc app, HttpListenerContext context)
    {
      var request = context.Request;
      var requestHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
      foreach (string name in request.Headers)
      {
        requestHeaders[name] = request.Headers.GetValues(name);
      }

      var responseHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
      // The stub buffers the whole response and sends it once the pipeline finishes, unlike the
      // Microsoft.Owin HttpListener server, which writes the body to the connection as it is
      // produced.
      var body = new MemoryStream();
      // The stub's environment holds only these keys; the Microsoft.Owin server also supplies keys
      // such as owin.Version and owin.CallCancelled.
      var env = new Dictionary<string, object>(StringComparer.Ordinal)
      {
        ["owin.RequestScheme"] = request.Url.Scheme,
        ["owin.RequestMethod"] = request.HttpMethod,
        ["owin.RequestPathBase"] = string.Empty,
        ["owin.RequestPath"] = Uri.UnescapeDataString(request.Url.AbsolutePath),
        ["owin.RequestQueryString"] = request.Url.Query.TrimStart('?'),
        ["owin.RequestHeaders"] = requestHeaders,
        ["owin.RequestBody"] = request.InputStream,
        ["owin.ResponseStatusCode"] = 200,
        ["owin.ResponseHeaders"] = responseHeaders,
        ["owin.ResponseBody"] = body,
        ["server.RemoteIpAddress"] = request.RemoteEndPoint.Address.ToString(),
      };

      var response = context.Response;
      try
      {
        await app(env).ConfigureAwait(false);
        response.StatusCode = (int)env["owin.ResponseStatusCode"];
        object reasonPhrase;
        if (env.TryGetValue("owin.ResponseReasonPhrase", out reasonPhrase) && reasonPhrase != null)
        {
          response.StatusDescription = (string)reasonPhrase;
        }

        foreach (var header in responseHeaders)
        {
          if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
          {
            response.ContentType = header.Value[0];
          }
          else if (!header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
          {
            response.AddHeader(header.Key, string.Join(", ", header.Value));
          }
        }
      }
      catch (Exception e)
      {
        Console.Error.WriteLine(e);
        response.StatusCode = 500;
        body.SetLength(0);
      }

      response.ContentLength64 = body.Length;
      body.Position = 0;
      await body.CopyToAsync(response.OutputStream).ConfigureAwait(false);
      response.Close();
    }
  }
}
