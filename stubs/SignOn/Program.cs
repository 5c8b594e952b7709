// Stand-in for the sign-in service: hosts the Login operation of its SOAP contract (SignOnServiceSoap)
// with System.ServiceModel on the URL of its first argument. Login answers true only for the service
// log-on and password of the next two arguments and for the user e-mail=password pairs after them.
// Usage: mono SignOn.exe http://127.0.0.1:9100/sso service-logon service-password user@example.com=secret
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;

namespace SignOn
{
  [XmlType(Namespace = "http://tempuri.org/")]
  public class Credentials
  {
    public string LogOn { get; set; }

    public string Password { get; set; }
  }

  [ServiceContract(Name = "SignOnServiceSoap", Namespace = "http://tempuri.org/")]
  public interface ISignOnService
  {
    [OperationContract(Action = "http://tempuri.org/Login", ReplyAction = "*")]
    [XmlSerializerFormat(SupportFaults = true)]
    bool Login(Credentials credentials, string personEmail, string password, string ipAddress);
  }

  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
  public class SignOnService : ISignOnService
  {
    private readonly string[] _arguments;

    public SignOnService(string[] arguments)
    {
      _arguments = arguments;
    }

    public bool Login(Credentials credentials, string personEmail, string password, string ipAddress)
    {
      return credentials != null && credentials.LogOn == _arguments[1] && credentials.Password == _arguments[2]
        && _arguments.Skip(3).Contains(personEmail + "=" + password);
    }
  }

  public static class Program
  {
    public static void Main(string[] args)
    {
      var host = new ServiceHost(new SignOnService(args), new Uri(args[0]));
      host.AddServiceEndpoint(typeof(ISignOnService), new BasicHttpBinding(), string.Empty);
      host.Open();
      Console.WriteLine("Sign-in stand-in listening on " + args[0]);
      Thread.Sleep(Timeout.Infinite);
    }
  }
}
