namespace Sitecore.PackageManagementService.Abstractions.Configurations
{
  /// <summary>
  /// Where the package repository finds packages, and the names of each package's files.
  /// </summary>
  public abstract class ServiceWrapper
  {
    public abstract string HotfixesRoot { get; }

    public abstract string UpdatesRoot { get; }

    public abstract string PackageFileName { get; }

    public abstract string MetadataFileName { get; }
  }
}
