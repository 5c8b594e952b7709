using System;
using System.Collections.Generic;
using Sitecore.PackageManagementService.Abstractions.Exceptions;
using Sitecore.PackageManagementService.Abstractions.Helpers;
using Sitecore.PackageManagementService.Abstractions.Versions;

namespace Sitecore.PackageManagementService.Abstractions.Packages
{
  public class PackageInfo
  {
    public string ProductName { get; set; }

    public VersionInfo Version { get; set; }

    /// <summary>
    /// Where the repository found the package: its folder, or its blob prefix.
    /// </summary>
    public string Location { get; set; }

    /// <summary>
    /// Reads metadata such as {"productName": "Platform", "version": "9.1.0"}.
    /// </summary>
    public static PackageInfo Parse(SerializationHelper serializationHelper, string metadata, string location)
    {
      try
      {
        var fields = serializationHelper.Deserialize<Dictionary<string, string>>(metadata);
        return new PackageInfo { ProductName = fields["productName"], Version = PackageVersionInfo.Parse(fields["version"]), Location = location };
      }
      catch (Exception e)
      {
        throw new MetadataBrokenException("The metadata of the package at " + location + " can't be read.", e);
      }
    }
  }
}
