/*
 * Unit tests of version parsing and comparison, and of how the settings wrappers read values. Each
 * test feeds literal inputs and checks the parsed output, the thrown exceptions or the fallback
 * defaults.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using Sitecore.PackageManagementService.Abstractions.IO;
using Sitecore.PackageManagementService.Abstractions.Versions;
using Sitecore.PackageManagementService.Configuration;
using Xunit;

namespace Tests
{
  public class RulesTests
  {
    [Fact]
    public void VersionsParseTheirPartsAndCompareByNumber()
    {
      Assert.Equal("9.1.0", SitecoreVersionInfo.Parse("9.1").ToString());
      // A fourth part is accepted but dropped from the text form, while one part, five parts or a
      // non-numeric part each throw.
      Assert.Equal("9.1.2", SitecoreVersionInfo.Parse("9.1.2.345").ToString());
      Assert.Throws<ArgumentException>(() => SitecoreVersionInfo.Parse("9"));
      Assert.Throws<ArgumentException>(() => SitecoreVersionInfo.Parse("9.1.2.3.4"));
      Assert.Throws<ArgumentException>(() => SitecoreVersionInfo.Parse("9.x"));
      // Package versions accept a single part and pad it to three, but reject a fourth part or an
      // empty one.
      Assert.Equal("2.0.0", PackageVersionInfo.Parse("2").ToString());
      Assert.Throws<ArgumentException>(() => PackageVersionInfo.Parse("1.2.3.4"));
      Assert.Throws<ArgumentException>(() => PackageVersionInfo.Parse("1..2"));
      Assert.Equal<VersionInfo>(SitecoreVersionInfo.Parse("9.1"), PackageVersionInfo.Parse("9.1.0"));
      // Parts compare as numbers, so minor 10 beats minor 9, where a string compare would rank
      // 1.10 lower.
      Assert.True(PackageVersionInfo.Parse("1.10").CompareTo(PackageVersionInfo.Parse("1.9.9")) > 0);
    }

    [Fact]
    public void SettingsFallBackToTheirDefaults()
    {
      // A value that isn't a boolean, such as yes, leaves the setting at its default, just as a
      // missing key would.
      var webApi = new DefaultWebApiWrapper(new NameValueCollection { ["RequiredAuthorization"] = "yes" });
      Assert.True(webApi.RequireTls);
      Assert.False(webApi.RequiredAuthorization);
      Assert.False(new DefaultWebApiWrapper(new NameValueCollection { ["RequireTls"] = "False" }).RequireTls);

      // An empty value falls back to the default file name just as a missing key does.
      var service = new ServiceWrapper(new NameValueCollection { ["PackageFileName"] = string.Empty, ["MetaFileName"] = "meta.json" });
      Assert.Equal("package.update", service.PackageFileName);
      Assert.Equal("meta.json", service.MetadataFileName);
      Assert.Equal(Path.Combine(AppContext.BaseDirectory, ".", "PackageData", "Hotfixes"), service.HotfixesRoot);
    }

    private class ServiceWrapper : DefaultServiceWrapper
    {
      public ServiceWrapper(NameValueCollection appSettings) : base(new FileSystem())
      {
        AppSettings = appSettings;
      }

      protected override NameValueCollection AppSettings { get; }
    }
  }
}
