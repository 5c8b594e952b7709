using System;
using System.Xml.Serialization;

namespace Sitecore.PackageManagementService.Web.SSO
{
  /// <summary>
  /// The service's own log-on to the sign-in service, sent with every call.
  /// </summary>
  [Serializable]
  [XmlType(Namespace = "http://tempuri.org/")]
  public class Credentials
  {
    public string LogOn { get; set; }

    public string Password { get; set; }
  }

  [Serializable]
  [XmlType(Namespace = "http://tempuri.org/")]
  public class PersonInfo
  {
  }

  [Serializable]
  [XmlType(Namespace = "http://tempuri.org/")]
  public class LoginResultInfo
  {
  }

  [Serializable]
  [XmlType(Namespace = "http://tempuri.org/")]
  public class CountryInfo
  {
  }
}
