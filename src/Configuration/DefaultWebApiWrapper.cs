/*
 * Exposes web API security and provider settings from a settings collection given at construction.
 * Boolean flags go through ParseBooleanSetting, which falls back to a per-flag default. The two
 * provider properties resolve type names on each read.
 */
using System;
using System.Collections.Specialized;

using Sitecore.PackageManagementService.Abstractions.Configurations;

namespace Sitecore.PackageManagementService.Configuration
{
  public class DefaultWebApiWrapper : WebApiWrapper
    {
        public DefaultWebApiWrapper(NameValueCollection appSettings)
        {
            // Rejecting null here means the properties can index AppSettings without further
            // checks.
            if (appSettings == null)
            {
                throw new ArgumentNullException("appSettings");
            }

            AppSettings = appSettings;
        }

        public override bool RequireTls
        {
            get
            {
                string settingValue = AppSettings["RequireTls"];
                // TLS stays required unless the value parses as false. For example, "False" gives
                // false, while "no" or an empty value gives true.
                return ParseBooleanSetting(settingValue, true);
            }
        }

        public override bool RequiredAuthorization
        {
            get
            {
                string settingValue = AppSettings["RequiredAuthorization"];
                return ParseBooleanSetting(settingValue, false);
            }
        }

        public override string SsoServiceLogOn
        {
            get { return AppSettings["SsoServiceLogOn"]; }
        }

        public override string SsoServicePassword
        {
            get { return AppSettings["SsoServicePassword"]; }
        }

        public override Type OAuthAuthorizationServerProviderType
        {
            // The lookup ignores case and throws when the type cannot be found, so a bad setting
            // fails on first read instead of returning null.
            get { return Type.GetType(AppSettings["OAuthAuthorizationServerProvider"], true, true); }
        }
        
        public override Type PackageRepositoryProviderType
        {
            get { return Type.GetType(AppSettings["PackageRepositoryProvider"], true, true); }
        }

        protected virtual NameValueCollection AppSettings { get; }
        
        protected virtual bool ParseBooleanSetting(string settingValue, bool defaultValue)
        {
            if (string.IsNullOrEmpty(settingValue))
            {
                return defaultValue;
            }

            bool settingParsedValue;
            // Only true or false in any letter case parse. Anything else drops to the default.
            if (bool.TryParse(settingValue, out settingParsedValue))
            {
                return settingParsedValue;
            }

            return defaultValue;
        }
    }
}
