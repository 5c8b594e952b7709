// Stand-in for Microsoft.Owin.Logging, which no registry here serves: its logger writes to the
// console's error stream.
using System;
using System.Diagnostics;
using Owin;

namespace Microsoft.Owin.Logging
{
  public interface ILogger
  {
    bool WriteCore(TraceEventType eventType, int eventId, object state, Exception exception, Func<object, Exception, string> formatter);
  }

  public static class LoggerExtensions
  {
    public static void WriteError(this ILogger logger, string message, Exception error)
    {
      logger.WriteCore(TraceEventType.Error, 0, message, error, (state, exception) => state + Environment.NewLine + exception);
    }
  }

  public static class AppBuilderLoggerExtensions
  {
    public static ILogger CreateLogger<TType>(this IAppBuilder app)
    {
      return new ConsoleLogger(typeof(TType).FullName);
    }
  }

  internal class ConsoleLogger : ILogger
  {
    private readonly string _name;

    public ConsoleLogger(string name)
    {
      _name = name;
    }

    public bool WriteCore(TraceEventType eventType, int eventId, object state, Exception exception, Func<object, Exception, string> formatter)
    {
      Console.Error.WriteLine("{0} {1}: {2}", _name, eventType, formatter(state, exception));
      // Always reports the event as written; Microsoft.Owin's trace-based logger returns false for
      // events its switch filters out.
      return true;
    }
  }
}
