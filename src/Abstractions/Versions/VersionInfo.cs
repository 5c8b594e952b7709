/*
 * Compares versions part by part, Major first, and prints them as "major.minor.patch", the form
 * the package service passes to the repository as a folder name.
 */
using System;
using System.Globalization;

namespace Sitecore.PackageManagementService.Abstractions.Versions
{
  /// <summary>
  /// A three-part version, equal and ordered by Major, Minor and Patch whatever its subclass.
  /// </summary>
  public class VersionInfo : IComparable<VersionInfo>, IEquatable<VersionInfo>
  {
    public VersionInfo()
    {
    }

    public VersionInfo(int major, int minor, int patch)
    {
      Major = major;
      Minor = minor;
      Patch = patch;
    }

    public int Major { get; }

    public int Minor { get; }

    public int Patch { get; }

    public int CompareTo(VersionInfo other)
    {
      if (other is null)
      {
        // Any version sorts after null.
        return 1;
      }

      int result = Major.CompareTo(other.Major);
      if (result == 0)
      {
        result = Minor.CompareTo(other.Minor);
      }

      // Patch decides only when Major and Minor tie: 9.1.0 against 9.0.3 stops at Minor and gives
      // a positive result.
      return result != 0 ? result : Patch.CompareTo(other.Patch);
    }

    public bool Equals(VersionInfo other)
    {
      return !(other is null) && CompareTo(other) == 0;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as VersionInfo);
    }

    public override int GetHashCode()
    {
      return (Major * 397 ^ Minor) * 397 ^ Patch;
    }

    public override string ToString()
    {
      // Invariant culture keeps the text the same on every machine locale, e.g. 9.1.0.
      return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Patch);
    }
  }
}
