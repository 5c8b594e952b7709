/*
 * Turns a fixed set of exception types thrown by controller actions into plain status-code
 * responses, and logs every exception it sees. The constructor fills a type-to-status map. When an
 * action throws, ExecuteExceptionFilterAsync looks up the exception's exact runtime type in that
 * map. A match is logged through WriteHandledExceptionToLog and replaced by an empty response with
 * the mapped status. Any other exception is only logged, and the response is left unset for Web
 * API's usual error handling.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;
using Microsoft.Owin.Logging;
using Sitecore.PackageManagementService.Abstractions.Exceptions;

namespace Sitecore.PackageManagementService.Web.Diagnostics
{
    public class RequestExceptionLoggingFilter : IExceptionFilter
    {
        /// <summary>
        /// Keyed by exact runtime type; all three entries map to 400.
        /// </summary>
        private readonly IDictionary<Type, HttpStatusCode> _handledExceptions;
        private readonly ILogger _logger;

        public RequestExceptionLoggingFilter(ILogger logger)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            _logger = logger;
            _handledExceptions = new ConcurrentDictionary<Type, HttpStatusCode>();

            // Runs in the constructor, so the map is filled before any request can reach the
            // filter.
            InitializeWithKnownExceptionsType();
        }

        public bool AllowMultiple => true;

        /// <summary>
        /// Add throws ArgumentException on a duplicate key, so calling this a second time on the
        /// same instance fails.
        /// </summary>
        public void InitializeWithKnownExceptionsType()
        {
            _handledExceptions.Add(typeof(ArgumentException), HttpStatusCode.BadRequest);
            _handledExceptions.Add(typeof(PackageDataCorruptedException), HttpStatusCode.BadRequest);
            _handledExceptions.Add(typeof(MetadataBrokenException), HttpStatusCode.BadRequest);
        }

        public async Task ExecuteExceptionFilterAsync(HttpActionExecutedContext actionExecutedContext, CancellationToken cancellationToken)
        {
            // The work runs on a thread-pool task and is awaited; the cancellation token only
            // prevents the task from starting, not a run already under way.
            await Task.Run(() =>
            {
                var exception = actionExecutedContext.Exception;

                // yep, we know about this
                if (_handledExceptions.ContainsKey(exception.GetType()))
                {
                    WriteHandledExceptionToLog(actionExecutedContext);

                    // Setting Response stops the exception from propagating; the body is empty,
                    // and the exception message goes only to the log.
                    actionExecutedContext.Response = new HttpResponseMessage(_handledExceptions[actionExecutedContext.Exception.GetType()]);
                }

                // oops, unhandled exception -> yell, but do not process
                else _logger.WriteError(string.Format("Exception occurred during processing request: {0} {1} {2}", actionExecutedContext.Request.Method.Method, actionExecutedContext.Request.RequestUri, actionExecutedContext.Request.Version), actionExecutedContext.Exception);

            }, cancellationToken);
        }

        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "BadRequest")]
        protected virtual void WriteHandledExceptionToLog(HttpActionExecutedContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            string message = string.Format(CultureInfo.InvariantCulture, "{0} controller: {1} action. Error: {2}. BadRequest will be returned. Request path: {3}", context.ActionContext.ControllerContext.ControllerDescriptor.ControllerName, context.ActionContext.ActionDescriptor.ActionName, context.Exception.Message, context.Request.RequestUri);

            _logger.WriteError(message, context.Exception);
        }
    }
}
