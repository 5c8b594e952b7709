/*
 * Maps a PackageInfo to the API's Package model, writing the version as "major.minor.patch" text
 * and leaving Location out.
 */
using Sitecore.PackageManagementService.Abstractions.Packages;

namespace Sitecore.PackageManagementService.Web.Models.Extensions
{
  public static class PackageInfoExtensions
  {
    public static Package ToPackageModel(this PackageInfo packageInfo)
    {
      return new Package { ProductName = packageInfo.ProductName, Version = packageInfo.Version.ToString() };
    }
  }
}
