// Stand-in for Microsoft.Owin.Security.OAuth, which no registry here serves: a token endpoint for
// the password grant and bearer authentication. Tokens are random strings kept in memory until
// they expire.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security.OAuth;
using Newtonsoft.Json;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Microsoft.Owin.Security.OAuth
{
  public interface IOAuthAuthorizationServerProvider
  {
    Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context);

    Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context);
  }

  /// <summary>
  /// Refuses every client and every grant unless a subclass validates it.
  /// </summary>
  public class OAuthAuthorizationServerProvider : IOAuthAuthorizationServerProvider
  {
    public virtual Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
    {
      return Task.FromResult(0);
    }

    public virtual Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
    {
      return Task.FromResult(0);
    }
  }

  public class OAuthAuthorizationServerOptions
  {
    public PathString TokenEndpointPath { get; set; }

    public IOAuthAuthorizationServerProvider Provider { get; set; }

    public TimeSpan AccessTokenExpireTimeSpan { get; set; } = TimeSpan.FromMinutes(20);

    public string AuthenticationType { get; set; } = "Bearer";
  }

  public class OAuthBearerAuthenticationOptions
  {
  }

  public class OAuthValidateClientAuthenticationContext
  {
    public bool IsValidated { get; private set; }

    public void Validated()
    {
      IsValidated = true;
    }
  }

  public class OAuthGrantResourceOwnerCredentialsContext
  {
    public OAuthGrantResourceOwnerCredentialsContext(OwinContext context, OAuthAuthorizationServerOptions options, string userName, string password)
    {
      Request = context.Request;
      Options = options;
      UserName = userName;
      Password = password;
    }

    public OwinRequest Request { get; }

    public OAuthAuthorizationServerOptions Options { get; }

    public string UserName { get; }

    public string Password { get; }

    public ClaimsIdentity Identity { get; private set; }

    public string Error { get; private set; }

    public string ErrorDescription { get; private set; }

    public void Validated(ClaimsIdentity identity)
    {
      Identity = identity;
    }

    public void SetError(string error, string errorDescription)
    {
      Error = error;
      ErrorDescription = errorDescription;
    }
  }

  internal static class Tokens
  {
    public static readonly ConcurrentDictionary<string, Tuple<ClaimsIdentity, DateTime>> Issued = new ConcurrentDictionary<string, Tuple<ClaimsIdentity, DateTime>>();
  }
}

namespace Owin
{
  public static class OAuthAppBuilderExtensions
  {
    /// <summary>
    /// Answers POST {TokenEndpointPath} with grant_type=password: the provider validates the client,
    /// then the user's credentials; a granted identity gets a bearer token.
    /// </summary>
    public static IAppBuilder UseOAuthAuthorizationServer(this IAppBuilder app, OAuthAuthorizationServerOptions options)
    {
      return app.Use(new Func<AppFunc, AppFunc>(next => async env =>
      {
        var context = new OwinContext(env);
        // Katana's token endpoint ignores plain-HTTP requests unless AllowInsecureHttp is set, and
        // it compares the path ignoring case. This stub has no such option: it accepts HTTP and
        // compares the path case-sensitively.
        if (context.Request.Method != "POST" || context.Request.Path != options.TokenEndpointPath.Value)
        {
          await next(env).ConfigureAwait(false);
          return;
        }

        var form = new StreamReader((Stream)env["owin.RequestBody"]).ReadToEnd().Split('&')
          .Select(pair => pair.Split(new[] { '=' }, 2))
          .ToDictionary(pair => Decode(pair[0]), pair => pair.Length > 1 ? Decode(pair[1]) : string.Empty);
        string grantType, userName, password;
        form.TryGetValue("grant_type", out grantType);
        form.TryGetValue("username", out userName);
        form.TryGetValue("password", out password);

        var answer = new Dictionary<string, object>();
        var client = new OAuthValidateClientAuthenticationContext();
        await options.Provider.ValidateClientAuthentication(client).ConfigureAwait(false);
        if (!client.IsValidated)
        {
          answer["error"] = "invalid_client";
        }
        else if (grantType != "password")
        {
          answer["error"] = "unsupported_grant_type";
        }
        else
        {
          var grant = new OAuthGrantResourceOwnerCredentialsContext(context, options, userName, password);
          await options.Provider.GrantResourceOwnerCredentials(grant).ConfigureAwait(false);
          // Any error the provider sets fails the grant here, even when Validated was called after
          // SetError; in Katana a later Validated call clears the earlier rejection.
          if (grant.Identity == null || grant.Error != null)
          {
            answer["error"] = grant.Error ?? "invalid_grant";
            answer["error_description"] = grant.ErrorDescription;
          }
          else
          {
            // Katana's access token is a data-protected ticket that the bearer middleware
            // decrypts. Here it is only a random key into Tokens.Issued, so only this process
            // honours it.
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
              random.GetBytes(bytes);
            }

            var token = Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            Tokens.Issued[token] = Tuple.Create(grant.Identity, DateTime.UtcNow + options.AccessTokenExpireTimeSpan);
            answer["access_token"] = token;
            answer["token_type"] = "bearer";
            answer["expires_in"] = (long)options.AccessTokenExpireTimeSpan.TotalSeconds;
          }
        }

        context.Response.StatusCode = answer.ContainsKey("error") ? 400 : 200;
        context.Response.ContentType = "application/json;charset=UTF-8";
        context.Response.Write(JsonConvert.SerializeObject(answer));
      }));
    }

    /// <summary>
    /// Makes the identity of a valid "Authorization: Bearer {token}" header the request's user.
    /// </summary>
    public static IAppBuilder UseOAuthBearerAuthentication(this IAppBuilder app, OAuthBearerAuthenticationOptions options)
    {
      return app.Use(new Func<AppFunc, AppFunc>(next => env =>
      {
        var header = new OwinContext(env).Request.GetHeader("Authorization");
        Tuple<ClaimsIdentity, DateTime> issued;
        if (header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
          && Tokens.Issued.TryGetValue(header.Substring(7).Trim(), out issued) && issued.Item2 > DateTime.UtcNow)
        {
          env["server.User"] = new ClaimsPrincipal(issued.Item1);
        }

        return next(env);
      }));
    }

    private static string Decode(string value)
    {
      return Uri.UnescapeDataString(value.Replace('+', ' '));
    }
  }
}
