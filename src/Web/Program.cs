using System;
using System.Threading;
using Microsoft.Owin.Hosting;

namespace Sitecore.PackageManagementService.Web
{
  /// <summary>
  /// Self-host: serves Startup on the URL of the first argument until the process is stopped.
  /// </summary>
  public static class Program
  {
    public static void Main(string[] args)
    {
      var url = args.Length > 0 ? args[0] : "http://localhost:9000/";
      using (WebApp.Start<Startup>(url))
      {
        Console.WriteLine("Listening on " + url);
        Thread.Sleep(Timeout.Infinite);
      }
    }
  }
}
