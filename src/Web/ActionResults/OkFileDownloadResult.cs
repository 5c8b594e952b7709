/*
 * Builds a 200 OK HTTP response that delivers a caller-supplied stream as a file attachment. The
 * constructor only stores its arguments. ExecuteAsync copies the whole source stream into memory,
 * disposes the source and rewinds the copy. It then wraps the copy in StreamContent with an
 * attachment Content-Disposition carrying DownloadFileName and the given content type, so the
 * source is released before the response is sent.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Sitecore.PackageManagementService.Web.ActionResults
{
    /// <summary>
    /// Sends a stream as an attachment download with the given content type and file name. The
    /// class takes ownership of FileStream and disposes it once it has been copied.
    /// </summary>
    public class OkFileDownloadResult : IHttpActionResult
    {
        public OkFileDownloadResult(HttpRequestMessage request, Stream fileStream, string contentType, string downloadFileName)
        {
            FileStream = fileStream;
            ContentType = contentType;
            DownloadFileName = downloadFileName;
            Request = request;
        }

        public Stream FileStream { get; }

        public string ContentType { get; }

        public string DownloadFileName { get; }

        public HttpRequestMessage Request { get; }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // This buffer is handed to StreamContent and is not disposed here; the response
            // content holds it after the method returns, and memory use grows with the size of the
            // file.
            Stream responseStream = new MemoryStream();

            // The using block disposes the source stream even when the copy throws, so this result
            // can execute only once.
            using (FileStream)
            {
                await FileStream.CopyToAsync(responseStream);
            }

            // CopyToAsync leaves the position at the end of the buffer; without rewinding,
            // StreamContent would read from there and send an empty body.
            responseStream.Position = 0;
            var response = new HttpResponseMessage
            {
                Content = new StreamContent(responseStream)
                {
                    Headers =
                    {
                        ContentDisposition = new ContentDispositionHeaderValue("attachment")
                        {
                            FileName = DownloadFileName
                        },
                        ContentType = new MediaTypeHeaderValue(ContentType),
                    }
                },
                RequestMessage = Request,
                StatusCode = HttpStatusCode.OK
            };

            return response;
        }
    }
}
