/*
 * Builds the OWIN pipeline in a fixed order, taking its settings and token provider from the
 * dependency resolver that it also gives to Web API.
 */
using System.Web.Http;
using Microsoft.Owin;
using Microsoft.Owin.Logging;
using Microsoft.Owin.Security.OAuth;
using Owin;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.DependencyInjection;
using Sitecore.PackageManagementService.Web.Diagnostics;
using Sitecore.PackageManagementService.Web.Middleware.RequireTls;

namespace Sitecore.PackageManagementService.Web
{
  /// <summary>
  /// The OWIN start: TLS check, token endpoint at /token, bearer authentication, then Web API.
  /// </summary>
  public class Startup
  {
    public void Configuration(IAppBuilder app)
    {
      var logger = app.CreateLogger<Startup>();
      // Created first, because the TLS setting and the token provider below are read from it.
      var resolver = app.UseNinjectDependencyResolver(logger);

      if (((WebApiWrapper)resolver.GetService(typeof(WebApiWrapper))).RequireTls)
      {
        // Added before the OAuth middleware, so it runs ahead of the token endpoint and Web API.
        app.Use(typeof(RequireTlsMiddleware));
      }

      app.UseOAuthAuthorizationServer(new OAuthAuthorizationServerOptions
      {
        TokenEndpointPath = new PathString("/token"),
        Provider = (IOAuthAuthorizationServerProvider)resolver.GetService(typeof(IOAuthAuthorizationServerProvider))
      });
      // Placed after the token server and before Web API, so controllers see the identity carried
      // by a bearer token.
      app.UseOAuthBearerAuthentication(new OAuthBearerAuthenticationOptions());

      var config = new HttpConfiguration { DependencyResolver = resolver };
      config.MapHttpAttributeRoutes();
      config.AddApiVersioning();
      config.Filters.Add(new RequestExceptionLoggingFilter(logger));
      app.UseWebApi(config);
    }
  }
}
