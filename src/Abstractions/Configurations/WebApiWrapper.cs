/*
 * Abstract host settings: Startup reads RequireTls once to decide on the TLS middleware, and the
 * sign-on provider sends the SSO log-on and password with every login call.
 */
using System;

namespace Sitecore.PackageManagementService.Abstractions.Configurations
{
  /// <summary>
  /// The web host's settings.
  /// </summary>
  public abstract class WebApiWrapper
  {
    public abstract bool RequireTls { get; }

    public abstract bool RequiredAuthorization { get; }

    public abstract string SsoServiceLogOn { get; }

    public abstract string SsoServicePassword { get; }

    public abstract Type OAuthAuthorizationServerProviderType { get; }

    public abstract Type PackageRepositoryProviderType { get; }
  }
}
