// Stand-in for Microsoft.Owin (OwinContext and PathString), which no registry here serves.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Owin
{
  public struct PathString
  {
    /// <summary>
    /// Microsoft.Owin's PathString throws ArgumentException for a non-empty value that does not
    /// start with '/'; this stub keeps any value unchecked.
    /// </summary>
    public PathString(string value)
    {
      Value = value;
    }

    public string Value { get; }
  }

  /// <summary>
  /// Typed access to an OWIN environment.
  /// </summary>
  public class OwinContext
  {
    public OwinContext(IDictionary<string, object> environment)
    {
      Request = new OwinRequest(environment);
      Response = new OwinResponse(environment);
    }

    public OwinRequest Request { get; }

    public OwinResponse Response { get; }
  }

  public class OwinRequest
  {
    private readonly IDictionary<string, object> _environment;

    public OwinRequest(IDictionary<string, object> environment)
    {
      _environment = environment;
    }

    public string Method => (string)_environment["owin.RequestMethod"];

    /// <summary>
    /// Microsoft.Owin types Path as PathString; here it is a plain string.
    /// </summary>
    public string Path => (string)_environment["owin.RequestPath"];

    public string RemoteIpAddress => (string)_environment["server.RemoteIpAddress"];

    public Uri Uri
    {
      get
      {
        var query = (string)_environment["owin.RequestQueryString"];
        return new Uri(_environment["owin.RequestScheme"] + "://" + GetHeader("Host") + _environment["owin.RequestPathBase"] + Path + (string.IsNullOrEmpty(query) ? string.Empty : "?" + query));
      }
    }

    public string GetHeader(string name)
    {
      string[] values;
      return ((IDictionary<string, string[]>)_environment["owin.RequestHeaders"]).TryGetValue(name, out values) ? string.Join(",", values) : null;
    }
  }

  public class OwinResponse
  {
    private readonly IDictionary<string, object> _environment;

    public OwinResponse(IDictionary<string, object> environment)
    {
      _environment = environment;
    }

    public int StatusCode
    {
      set { _environment["owin.ResponseStatusCode"] = value; }
    }

    public string ReasonPhrase
    {
      set { _environment["owin.ResponseReasonPhrase"] = value; }
    }

    public string ContentType
    {
      set { ((IDictionary<string, string[]>)_environment["owin.ResponseHeaders"])["Content-Type"] = new[] { value }; }
    }

    public void Write(string text)
    {
      var bytes = Encoding.UTF8.GetBytes(text);
      ((System.IO.Stream)_environment["owin.ResponseBody"]).Write(bytes, 0, bytes.Length);
    }
  }
}
