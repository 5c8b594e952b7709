/*
 * Makes Web API authorization switchable per deployment. It resolves a WebApiWrapper from the
 * request's dependency scope. When that object's RequiredAuthorization flag is false, every
 * request passes. Otherwise it defers to the standard AuthorizeAttribute check, which rejects
 * unauthenticated callers with 401.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using Sitecore.PackageManagementService.Abstractions.Configurations;

namespace Sitecore.PackageManagementService.Web.Filters
{
    /// <summary>
    /// Class-only target, so it guards every action of the controller it decorates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigurableAuthorizeAttribute : AuthorizeAttribute
    {
        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "WebApiWrapper")]
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            if (actionContext == null) 
                throw new ArgumentNullException(nameof(actionContext));

            var config = actionContext.Request.GetDependencyScope().GetService(typeof(WebApiWrapper)) as WebApiWrapper;

            // A missing registration fails the request with an exception rather than silently
            // allowing or denying access.
            if (config == null)
                throw new InvalidDataException($"The {nameof(WebApiWrapper)} implementation in not registered in DI.");

            // With authorization off, the short-circuit means the base check is never evaluated.
            return !config.RequiredAuthorization || base.IsAuthorized(actionContext);
        }
    }
}
