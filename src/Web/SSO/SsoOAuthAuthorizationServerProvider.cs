using System.Security.Claims;
using System.ServiceModel;
using System.Threading.Tasks;
using Microsoft.Owin.Security.OAuth;
using Sitecore.PackageManagementService.Abstractions.Configurations;

namespace Sitecore.PackageManagementService.Web.SSO
{
  /// <summary>
  /// Grants a bearer token to a user whom the sign-in service logs in with the given e-mail and
  /// password. The service's endpoint is the SSO.SignOnServiceSoap client endpoint of the config.
  /// </summary>
  public class SsoOAuthAuthorizationServerProvider : OAuthAuthorizationServerProvider
  {
    private readonly WebApiWrapper _webApiWrapper;

    public SsoOAuthAuthorizationServerProvider(WebApiWrapper webApiWrapper)
    {
      _webApiWrapper = webApiWrapper;
    }

    public override Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
    {
      // Clients are not registered; only the user's credentials are checked.
      context.Validated();
      return Task.FromResult(0);
    }

    public override Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
    {
      var credentials = new Credentials { LogOn = _webApiWrapper.SsoServiceLogOn, Password = _webApiWrapper.SsoServicePassword };
      using (var factory = new ChannelFactory<SignOnServiceSoap>("*"))
      {
        // The synchronous form: Mono's channels don't pair LoginAsync with Login.
        if (!factory.CreateChannel().Login(credentials, context.UserName, context.Password, context.Request.RemoteIpAddress))
        {
          context.SetError("invalid_grant", "The user name or password is incorrect.");
          return Task.FromResult(0);
        }
      }

      var identity = new ClaimsIdentity(context.Options.AuthenticationType);
      identity.AddClaim(new Claim(ClaimTypes.Name, context.UserName));
      context.Validated(identity);
      return Task.FromResult(0);
    }
  }
}
