namespace Sitecore.PackageManagementService.Web.Models
{
  /// <summary>
  /// A package as the API shows it.
  /// </summary>
  public class Package
  {
    public string ProductName { get; set; }

    public string Version { get; set; }
  }
}
