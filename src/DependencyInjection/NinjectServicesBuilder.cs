/*
 * Builds one Ninject StandardKernel through chained Add methods, each of which registers bindings
 * and returns the same builder. Build then hands that kernel to the OWIN middleware and wraps it
 * in a Web API resolver. The repository-provider and OAuth steps resolve WebApiWrapper from the
 * kernel itself, so they depend on AddPackageManagementAbstractions having run first. The
 * repository type read from that wrapper decides whether Azure storage bindings or file-system
 * bindings are added.
 */
using Microsoft.Owin.Logging;
using Microsoft.Owin.Security.OAuth;
using Ninject;
using Ninject.Web.Common.OwinHost;
using Ninject.Web.WebApi;
using Owin;
using Sitecore.PackageManagementService.Abstractions.Configurations;
using Sitecore.PackageManagementService.Abstractions.Helpers;
using Sitecore.PackageManagementService.Abstractions.IO;
using Sitecore.PackageManagementService.Abstractions.Repositories;
using Sitecore.PackageManagementService.Abstractions.Services;
using Sitecore.PackageManagementService.AzureStorageProvider;
using Sitecore.PackageManagementService.AzureStorageProvider.Packages;
using Sitecore.PackageManagementService.AzureStorageProvider.Repositories;
using Sitecore.PackageManagementService.Configuration;
using Sitecore.PackageManagementService.Configuration.AzureConfigurations;
using Sitecore.PackageManagementService.Domain.Helpers;
using Sitecore.PackageManagementService.Domain.Services;
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Web.Http.Dependencies;

namespace Sitecore.PackageManagementService.DependencyInjection
{
  [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Ninject")]
  public class NinjectServicesBuilder : IDisposable
  {
    /// <summary>
    /// The one kernel shared by every Add step, the OWIN middleware and the resolver returned by
    /// Build; disposing the builder does not release it.
    /// </summary>
    private readonly StandardKernel _kernel;

    public NinjectServicesBuilder()
    {
      _kernel = new StandardKernel();
    }

    /// <summary>
    /// Gives callers direct access to add or resolve bindings beyond those made by the Add methods.
    /// </summary>
    public IKernel Kernel
    {
      get
      {
        return _kernel;
      }
    }

    public virtual NinjectServicesBuilder AddPackageManagementAbstractions()
    {
      _kernel.Bind<IFileSystem>()
        .To<FileSystem>();

      // The lambda runs on each resolution, so callers get ConfigurationManager's collection at
      // that moment rather than one captured when the binding is made.
      _kernel.Bind<NameValueCollection>()
        .ToMethod(c =>
        {
          return ConfigurationManager.AppSettings;
        });

      _kernel.Bind<ConnectionStringSettingsCollection>()
        .ToMethod(c =>
        {
          return ConfigurationManager.ConnectionStrings;
        });

      _kernel.Bind<WebApiWrapper>()
        .To<DefaultWebApiWrapper>();

      _kernel.Bind<SerializationHelper>()
        .To<JsonSerializationHelper>();

      _kernel.Bind<PackageService>()
        .To<DefaultPackageService>();

      _kernel.Bind<PackageBoxService>()
        .To<DefaultPackageBoxService>();

      return this;
    }

    public virtual NinjectServicesBuilder AddLoggingServices(ILogger logger)
    {
      // ToConstant hands out this same logger instance on every resolution.
      _kernel.Bind<ILogger>()
        .ToConstant(logger);

      return this;
    }

    public virtual IDependencyResolver Build(IAppBuilder app)
    {
      if (app == null)
      {
        throw new ArgumentNullException(nameof(app));
      }

      // The factory returns this same kernel, so the middleware and the returned resolver share
      // one set of bindings.
      app.UseNinjectMiddleware(() => _kernel);

      return new NinjectDependencyResolver(_kernel);
    }

    public virtual NinjectServicesBuilder AddPackageRepositoryProvider()
    {
      // This only works after AddPackageManagementAbstractions has bound WebApiWrapper to
      // DefaultWebApiWrapper.
      WebApiWrapper webApiWrapper = _kernel.Get<WebApiWrapper>();

      _kernel.Bind<PackageRepository>()
        .To(webApiWrapper.PackageRepositoryProviderType);

      // Only an exact type match adds the Azure bindings; any other provider type, including a
      // subclass, gets the file-system ServiceWrapper.
      if (webApiWrapper.PackageRepositoryProviderType == typeof(AzureBlobRepository))
      {
        return AddAzurePackageRepositoryProviderDependencies();
      }

      return AddFileSystemPackageRepositoryProviderDependencies();
    }

    public virtual NinjectServicesBuilder AddOAuthAuthorizationServerProvider()
    {
      WebApiWrapper webApiWrapper = _kernel.Get<WebApiWrapper>();

      // The concrete provider type is taken from the wrapper at runtime rather than fixed in this
      // class.
      _kernel.Bind<IOAuthAuthorizationServerProvider>()
        .To(webApiWrapper.OAuthAuthorizationServerProviderType);

      return this;
    }

    public void Dispose()
    {
      Dispose(true);
      // This follows the standard dispose pattern, so derived classes override Dispose(bool)
      // rather than this method.
      GC.SuppressFinalize(this);
    }

    protected virtual NinjectServicesBuilder AddAzurePackageRepositoryProviderDependencies()
    {
      _kernel.Bind<ServiceWrapper>().To<AzureServiceWrapper>();
      _kernel.Bind<ConnectionStringFactory>().To<DefaultConnectionStringFactory>();
      // These concrete factories are bound to themselves so the kernel can inject them into Azure
      // repository types.
      _kernel.Bind<AzureBlobPackageInfoFactory>().ToSelf();
      _kernel.Bind<AzureStoragePathFactory>().ToSelf();

      return this;
    }

    protected virtual NinjectServicesBuilder AddFileSystemPackageRepositoryProviderDependencies()
    {
      _kernel.Bind<ServiceWrapper>().To<DefaultServiceWrapper>();

      return this;
    }

    /// <summary>
    /// It releases nothing, so the kernel stays usable after the builder is disposed; the CA2213
    /// suppression covers the undisposed field.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_kernel")]
    protected virtual void Dispose(bool disposing)
    {
    }
  }
}
