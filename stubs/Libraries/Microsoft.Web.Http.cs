// Stand-in for Microsoft.AspNet.WebApi.Versioning, which no registry here serves: the api-version
// query parameter picks among attribute-routed controllers that share a route.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;
using Microsoft.Web.Http;

namespace Microsoft.Web.Http
{
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class ApiVersionAttribute : Attribute
  {
    public ApiVersionAttribute(string version)
    {
      Version = version;
    }

    public string Version { get; }
  }

  /// <summary>
  /// Keeps only the matched attribute routes whose controller has the requested version (1.0 when
  /// the request names none); none left → 400.
  /// </summary>
  internal class ApiVersionControllerSelector : DefaultHttpControllerSelector
  {
    public ApiVersionControllerSelector(HttpConfiguration configuration) : base(configuration)
    {
    }

    public override HttpControllerDescriptor SelectController(HttpRequestMessage request)
    {
      var routeData = request.GetRouteData();
      var subRoutes = routeData?.GetSubRoutes();
      if (subRoutes != null)
      {
        var version = request.GetQueryNameValuePairs().Where(x => x.Key == "api-version").Select(x => x.Value).FirstOrDefault() ?? "1.0";
        var matching = subRoutes.Where(r => ((HttpActionDescriptor[])r.Route.DataTokens["actions"]).Any(a =>
          a.ControllerDescriptor.ControllerType.GetCustomAttributes(typeof(ApiVersionAttribute), true).Cast<ApiVersionAttribute>().Any(v => v.Version == version))).ToArray();
        if (matching.Length == 0)
        {
          throw new HttpResponseException(HttpStatusCode.BadRequest);
        }

        routeData.Values["MS_SubRoutes"] = matching;
      }

      return base.SelectController(request);
    }
  }
}

namespace System.Web.Http
{
  public static class HttpConfigurationExtensions
  {
    public static void AddApiVersioning(this HttpConfiguration configuration)
    {
      configuration.Services.Replace(typeof(IHttpControllerSelector), new ApiVersionControllerSelector(configuration));
    }
  }
}
