namespace Sitecore.PackageManagementService.Web.SSO
{
    using System;
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Xml.Serialization;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName = "SSO.SignOnServiceSoap")]
    public interface SignOnServiceSoap
    {
        [OperationContractAttribute(Action = "http://tempuri.org/GetPersonByID", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        PersonInfo GetPersonByID(Credentials credentials, System.Guid id);

        [OperationContractAttribute(Action = "http://tempuri.org/GetPersonByID", ReplyAction = "*")]
        Task<PersonInfo> GetPersonByIDAsync(Credentials credentials, System.Guid id);

        [OperationContractAttribute(Action = "http://tempuri.org/GetPersonByName", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        PersonInfo GetPersonByName(Credentials credentials, string email);

        [OperationContractAttribute(Action = "http://tempuri.org/GetPersonByName", ReplyAction = "*")]
        Task<PersonInfo> GetPersonByNameAsync(Credentials credentials, string email);

        [OperationContractAttribute(Action = "http://tempuri.org/Login", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        bool Login(Credentials credentials, string personEmail, string password, string ipAddress);

        [OperationContractAttribute(Action = "http://tempuri.org/Login", ReplyAction = "*")]
        Task<bool> LoginAsync(Credentials credentials, string personEmail, string password, string ipAddress);

        [OperationContractAttribute(Action = "http://tempuri.org/LoginVerbose", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        LoginResultInfo LoginVerbose(Credentials credentials, string personEmail, string password, string ipAddress);

        [OperationContractAttribute(Action = "http://tempuri.org/LoginVerbose", ReplyAction = "*")]
        Task<LoginResultInfo> LoginVerboseAsync(Credentials credentials, string personEmail, string password, string ipAddress);

        [OperationContractAttribute(Action = "http://tempuri.org/Invalidate", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        void Invalidate(Credentials credentials, System.Guid personId);

        [OperationContractAttribute(Action = "http://tempuri.org/Invalidate", ReplyAction = "*")]
        Task InvalidateAsync(Credentials credentials, System.Guid personId);

        [OperationContractAttribute(Action = "http://tempuri.org/ForcedInvalidation", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        void ForcedInvalidation(Credentials credentials, System.Guid personId);

        [OperationContractAttribute(Action = "http://tempuri.org/ForcedInvalidation", ReplyAction = "*")]
        Task ForcedInvalidationAsync(Credentials credentials, System.Guid personId);

        [OperationContractAttribute(Action = "http://tempuri.org/Invite", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        System.Guid Invite(Credentials credentials, PersonInfo info);

        [OperationContractAttribute(Action = "http://tempuri.org/Invite", ReplyAction = "*")]
        Task<System.Guid> InviteAsync(Credentials credentials, PersonInfo info);

        [OperationContractAttribute(Action = "http://tempuri.org/ResetParentAccount", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        void ResetParentAccount(Credentials credentials, System.Guid contactId);

        [OperationContractAttribute(Action = "http://tempuri.org/ResetParentAccount", ReplyAction = "*")]
        Task ResetParentAccountAsync(Credentials credentials, System.Guid contactId);

        [OperationContractAttribute(Action = "http://tempuri.org/SilentRegister", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        System.Guid SilentRegister(Credentials credentials, PersonInfo info);

        [OperationContractAttribute(Action = "http://tempuri.org/SilentRegister", ReplyAction = "*")]
        Task<System.Guid> SilentRegisterAsync(Credentials credentials, PersonInfo info);

        [OperationContractAttribute(Action = "http://tempuri.org/ManualPasswordReset", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        string ManualPasswordReset(Credentials credentials, string email, string password);

        [OperationContractAttribute(Action = "http://tempuri.org/ManualPasswordReset", ReplyAction = "*")]
        Task<string> ManualPasswordResetAsync(Credentials credentials, string email, string password);

        [OperationContractAttribute(Action = "http://tempuri.org/GetCrmOfficeAccountIdByCountry", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        System.Guid GetCrmOfficeAccountIdByCountry(Credentials credentials, string countryName);

        [OperationContractAttribute(Action = "http://tempuri.org/GetCrmOfficeAccountIdByCountry", ReplyAction = "*")]
        Task<System.Guid> GetCrmOfficeAccountIdByCountryAsync(Credentials credentials, string countryName);

        [OperationContractAttribute(Action = "http://tempuri.org/GetCountryNames", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        CountryInfo[] GetCountryNames(Credentials credentials);

        [OperationContractAttribute(Action = "http://tempuri.org/GetCountryNames", ReplyAction = "*")]
        Task<CountryInfo[]> GetCountryNamesAsync(Credentials credentials);

        [OperationContractAttribute(Action = "http://tempuri.org/Remove", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        void Remove(Credentials credentials, System.Guid contactId);

        [OperationContractAttribute(Action = "http://tempuri.org/Remove", ReplyAction = "*")]
        Task RemoveAsync(Credentials credentials, System.Guid contactId);

        [OperationContractAttribute(Action = "http://tempuri.org/UpdatePersonEmail", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        void UpdatePersonEmail(Credentials credentials, System.Guid contactId, string email);

        [OperationContractAttribute(Action = "http://tempuri.org/UpdatePersonEmail", ReplyAction = "*")]
        Task UpdatePersonEmailAsync(Credentials credentials, System.Guid contactId, string email);

        [OperationContractAttribute(Action = "http://tempuri.org/Validate", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        System.Guid Validate(Credentials credentials, System.Guid contactId, string validationCode, string password);

        [OperationContractAttribute(Action = "http://tempuri.org/Validate", ReplyAction = "*")]
        Task<System.Guid> ValidateAsync(Credentials credentials, System.Guid contactId, string validationCode, string password);

        [OperationContractAttribute(Action = "http://tempuri.org/ResetValidationCode", ReplyAction = "*")]
        [XmlSerializerFormatAttribute(SupportFaults = true)]
        void ResetValidationCode(Credentials credentials, string email);

        [OperationContractAttribute(Action = "http://tempuri.org/ResetValidationCode", ReplyAction = "*")]
        Task ResetValidationCodeAsync(Credentials credentials, string email);
    }

    [GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public enum SsoAccountStatus
    {
        NotPresent,
        InviteInitiated,
        InviteInProgress,
        RevalidationInitiated,
        RevalidationinProgress,
        Active,
    }
}
