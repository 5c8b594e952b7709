using System;

namespace Sitecore.PackageManagementService.Abstractions.Exceptions
{
  /// <summary>
  /// A package lacks a file that it must hold.
  /// </summary>
  [Serializable]
  public class PackageDataCorruptedException : Exception
  {
    public PackageDataCorruptedException(string message) : base(message)
    {
    }
  }
}
