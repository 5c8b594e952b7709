/*
 * OWIN middleware that stops any request not made over HTTPS. It wraps the raw environment
 * dictionary in an OwinContext. For any other scheme it writes a 403 with a plain-text body and
 * returns without calling the next component. HTTPS requests are passed on unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Sitecore.PackageManagementService.Web.Middleware.RequireTls
{
    public class RequireTlsMiddleware
    {
        private readonly Func<IDictionary<string, object>, Task> next;

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public RequireTlsMiddleware(Func<IDictionary<string, object>, Task> next)
        {
            this.next = next;
        }

        public async Task Invoke(IDictionary<string, object> env)
        {
            var context = new OwinContext(env);

            // Uri.Scheme is always lowercase, matching the "https" constant, so plain http gets
            // the 403.
            if (context.Request.Uri.Scheme != Uri.UriSchemeHttps)
            {
                context.Response.StatusCode = 403;
                context.Response.ReasonPhrase = "SSL is required.";
                context.Response.Write("HTTP Error 403 - Forbidden. SSL is required.");
                // Returning without calling next ends the pipeline here, so no later middleware or
                // controller runs.
                return;
            }

            await next(env);
        }
    }
}
