/*
 * Registers the package management service's dependencies in a Ninject kernel for an OWIN app and
 * returns a Web API dependency resolver built on that kernel.
 */
using Microsoft.Owin.Logging;
using Owin;
using System.Diagnostics.CodeAnalysis;
using System.Web.Http.Dependencies;

namespace Sitecore.PackageManagementService.DependencyInjection
{
  [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Ninject")]
  public static class NinjectExtensions
  {
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Ninject")]
    public static IDependencyResolver UseNinjectDependencyResolver(this IAppBuilder app, ILogger logger)
    {
      using (NinjectServicesBuilder builder = new NinjectServicesBuilder())
      {
        // The order of these calls matters: the repository and OAuth steps resolve WebApiWrapper
        // from the kernel, so the abstraction bindings must be added before them.
        return builder.AddPackageManagementAbstractions()
          .AddPackageRepositoryProvider()
          .AddOAuthAuthorizationServerProvider()
          .AddLoggingServices(logger)
          .Build(app);
      }
    }
  }
}
