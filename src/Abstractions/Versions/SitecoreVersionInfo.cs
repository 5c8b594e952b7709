/*
 * Turns a dotted version string into a SitecoreVersionInfo whose major, minor and patch go to the
 * VersionInfo base constructor; Parse validates, splits and converts the parts.
 */
#define CODE_ANALYSIS

using System;
using System.Diagnostics.CodeAnalysis;


namespace Sitecore.PackageManagementService.Abstractions.Versions
{
  public class SitecoreVersionInfo : VersionInfo
  {
    public SitecoreVersionInfo()
    {
    }

    public SitecoreVersionInfo(int major, int minor, int patch) : base(major, minor, patch)
    {
    }

    /// <summary>
    /// The attribute is compiled in only because CODE_ANALYSIS is defined at the top.
    /// </summary>
    [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.Parse(System.String)")]
    public static SitecoreVersionInfo Parse(string version)
    {
      if (string.IsNullOrEmpty(version))
      {
        throw new ArgumentException("The version string can't be null or empty.", "version");
      }

      // Empty entries are dropped, so "10..1" counts as two parts and gives 10.1.0.
      var parts = version.Split(new Char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
      if(parts.Length < 2 || parts.Length > 4)
      {
        throw new ArgumentException("Invalid Sitecore version string.", "version");
      }
      
      try
      {
        int major = int.Parse(parts[0]);
        int minor = int.Parse(parts[1]);
        // Two-part strings such as "8.2" get patch 0.
        int patch = 0;
        if(parts.Length >= 3)
        {
          patch = int.Parse(parts[2]);
        }
        return new SitecoreVersionInfo(major, minor, patch);
      }
      catch(Exception e)
      {
        // Non-numeric or overflowing parts end here, with the original error kept as the inner
        // exception.
        throw new ArgumentException("Invalid Sitecore version string.", "version", e);
      }
    }
  }
}
