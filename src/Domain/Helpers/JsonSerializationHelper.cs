/*
 * Deserializes JSON with Json.NET's default settings; PackageInfo.Parse uses it to read metadata
 * into a string dictionary.
 */
using Newtonsoft.Json;
using Sitecore.PackageManagementService.Abstractions.Helpers;

namespace Sitecore.PackageManagementService.Domain.Helpers
{
  public class JsonSerializationHelper : SerializationHelper
  {
    public override T Deserialize<T>(string value)
    {
      return JsonConvert.DeserializeObject<T>(value);
    }
  }
}
