/*
 * Turns text into an object of the asked type; JsonSerializationHelper implements it with
 * Json.NET.
 */
namespace Sitecore.PackageManagementService.Abstractions.Helpers
{
  public abstract class SerializationHelper
  {
    public abstract T Deserialize<T>(string value);
  }
}
