using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Sitecore.PackageManagementService.Web.SSO
{
  /// <remarks />
  [GeneratedCode("System.Xml", "4.7.2612.0")]
  [Serializable]
  [XmlType(Namespace = "http://tempuri.org/")]
  public enum FailureReason
  {

    /// <remarks />
    None,

    /// <remarks />
    InvalidCredentials,

    /// <remarks />
    Invalidated,

    /// <remarks />
    Deactivated,
  }

  /// <remarks />
  [GeneratedCode("System.Xml", "4.7.2612.0")]
  [Serializable]
  [XmlType(Namespace = "http://tempuri.org/")]
  public enum RegistrationSource
  {

    /// <remarks />
    Undefined,

    /// <remarks />
    PersonalPortal,

    /// <remarks />
    CrmInvitation,

    /// <remarks />
    ExpressSite,

    /// <remarks />
    ExpressHosting,
  }

  /// <remarks />
  [GeneratedCode("System.Xml", "4.7.2612.0")]
  [Serializable]
  [XmlType(Namespace = "http://tempuri.org/")]
  public enum EmailAction
  {

    /// <remarks />
    Error,

    /// <remarks />
    ForcedInvalidation,

    /// <remarks />
    Invite,

    /// <remarks />
    EmailChanged,

    /// <remarks />
    Validate,

    /// <remarks />
    None,
  }
}
