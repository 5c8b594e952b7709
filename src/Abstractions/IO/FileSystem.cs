namespace Sitecore.PackageManagementService.Abstractions.IO
{
  public interface IFileSystem : System.IO.Abstractions.IFileSystem
  {
  }

  /// <summary>
  /// The machine's file system, through System.IO.Abstractions.
  /// </summary>
  public class FileSystem : System.IO.Abstractions.FileSystem, IFileSystem
  {
  }
}
