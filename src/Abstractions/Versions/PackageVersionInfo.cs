/*
 * Parses package version text into numbers; ordering and equality come from VersionInfo.
 */
using System;
using System.Globalization;

namespace Sitecore.PackageManagementService.Abstractions.Versions
{
  public class PackageVersionInfo : VersionInfo
  {
    public PackageVersionInfo(int major, int minor, int patch) : base(major, minor, patch)
    {
    }

    /// <summary>
    /// Takes one to three dot-separated integers; missing parts are 0, so "2" becomes 2.0.0.
    /// </summary>
    public static PackageVersionInfo Parse(string version)
    {
      var parts = (version ?? string.Empty).Split('.');
      var numbers = new int[3];
      if (parts.Length > numbers.Length)
      {
        throw new ArgumentException("Invalid package version string.", "version");
      }

      for (int i = 0; i < parts.Length; i++)
      {
        // NumberStyles.None takes digits only, so signs, spaces, an empty part ("1..2", or a null
        // or empty input) and values above int.MaxValue all fail.
        if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]))
        {
          throw new ArgumentException("Invalid package version string.", "version");
        }
      }

      return new PackageVersionInfo(numbers[0], numbers[1], numbers[2]);
    }
  }
}
