// Stand-in for the Owin package (IAppBuilder) and for Microsoft.AspNet.WebApi.Owin (UseWebApi),
// which no registry here serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Owin
{
  /// <summary>
  /// The OWIN pipeline being built: middleware is a Func&lt;AppFunc, AppFunc&gt;, or a type with a
  /// constructor (AppFunc next, args...) and a method Task Invoke(IDictionary&lt;string, object&gt;).
  /// </summary>
  public interface IAppBuilder
  {
    IAppBuilder Use(object middleware, params object[] args);
  }

  internal class AppBuilder : IAppBuilder
  {
    private readonly List<Func<AppFunc, AppFunc>> _middleware = new List<Func<AppFunc, AppFunc>>();

    public IAppBuilder Use(object middleware, params object[] args)
    {
      var type = middleware as Type;
      _middleware.Add(type == null ? (Func<AppFunc, AppFunc>)middleware : next =>
      {
        var instance = Activator.CreateInstance(type, new object[] { next }.Concat(args).ToArray());
        return env => (Task)type.GetMethod("Invoke").Invoke(instance, new object[] { env });
      });
      return this;
    }

    public AppFunc Build()
    {
      AppFunc app = env =>
      {
        env["owin.ResponseStatusCode"] = 404;
        return Task.FromResult(0);
      };
      for (int i = _middleware.Count - 1; i >= 0; i--)
      {
        app = _middleware[i](app);
      }

      return app;
    }
  }

  public static class WebApiAppBuilderExtensions
  {
    /// <summary>
    /// Ends the pipeline with Web API: the OWIN request goes through an HttpServer, with the OWIN
    /// user as the request's principal, and its answer becomes the OWIN response.
    /// </summary>
    public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
    {
      var invoker = new HttpMessageInvoker(new HttpServer(configuration));
      return app.Use(new Func<AppFunc, AppFunc>(next => async env =>
      {
        var owin = new Microsoft.Owin.OwinContext(env);
        var request = new HttpRequestMessage(new HttpMethod((string)env["owin.RequestMethod"]), owin.Request.Uri)
        {
          Content = new StreamContent((Stream)env["owin.RequestBody"])
        };
        foreach (var header in (IDictionary<string, string[]>)env["owin.RequestHeaders"])
        {
          if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
          {
            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
          }
        }

        object user;
        env.TryGetValue("server.User", out user);
        request.SetRequestContext(new HttpRequestContext { Principal = user as IPrincipal, Configuration = configuration });

        using (var response = await invoker.SendAsync(request, CancellationToken.None).ConfigureAwait(false))
        {
          owin.Response.StatusCode = (int)response.StatusCode;
          owin.Response.ReasonPhrase = response.ReasonPhrase;
          var headers = (IDictionary<string, string[]>)env["owin.ResponseHeaders"];
          var content = response.Content;
          foreach (var header in content == null ? response.Headers : response.Headers.Concat(content.Headers))
          {
            headers[header.Key] = header.Value.ToArray();
          }

          if (content != null)
          {
            await content.CopyToAsync((Stream)env["owin.ResponseBody"]).ConfigureAwait(false);
          }
        }
      }));
    }
  }
}
