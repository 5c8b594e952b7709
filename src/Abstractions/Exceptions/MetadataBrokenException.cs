using System;

namespace Sitecore.PackageManagementService.Abstractions.Exceptions
{
  /// <summary>
  /// A package's metadata can't be read.
  /// </summary>
  [Serializable]
  public class MetadataBrokenException : Exception
  {
    public MetadataBrokenException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
