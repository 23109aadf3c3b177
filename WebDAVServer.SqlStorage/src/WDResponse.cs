using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using System.Security.Principal;
using System.Web.Security;

namespace WebDAVServer.SqlStorage
{
    /// <summary>
    /// Class that implements IResponse interface to send incremental responses to HTTP clients.
    /// </summary>
    public class WDResponse : GalsaZa.WebDAV.Server.IResponse
    {
        /// <summary>
        /// HTTP status code.
        /// </summary>
        public int StatusCode
        {
            get
            {
                // Every member reads HttpContext.Current, so this class works only on a thread
                // that carries the current request's context. Off that thread it has no request to
                // use.
                return HttpContext.Current.Response.StatusCode;
            }
            set
            {
                HttpContext.Current.Response.StatusCode = value;
            }
        }

        /// <summary>
        /// HTTP status description.
        /// </summary>
        public string StatusDescription
        {
            // Only setters are given for the status description, encoding and content type. The
            // engine can write them but never read them back.
            set
            {
                HttpContext.Current.Response.StatusDescription = value;
            }
        }

        /// <summary>
        /// Encoding of the content.
        /// </summary>
        public Encoding ContentEncoding
        {
            set
            {
                HttpContext.Current.Response.ContentEncoding = value;
            }
        }

        /// <summary>
        /// Gets or sets the HTTP MIME type of the output stream.
        /// </summary>
        public string ContentType
        {
            set
            {
                HttpContext.Current.Response.ContentType = value;
            }
        }

        /// <summary>
        /// Tracks whether a Content-Length header has already been appended for this response.
        /// </summary>
        private bool contentLengthSet = false;

        /// <summary>
        /// Gets or sets the size of the output stream.
        /// </summary>
        /// <remarks>
        /// Used only for PROPGET requests. Use ChunkedTransfer for GET requests.
        /// </remarks>
        public long ContentLength
        {
            set
            {
                // Only the first value is sent. Later sets are ignored, so the engine can set the
                // length more than once without adding a second Content-Length header.
                if (!contentLengthSet)
                    HttpContext.Current.Response.AppendHeader("Content-Length", value.ToString());
                // The flag is set even when the header was already appended. It is never reset, so
                // one instance serves only one response.
                contentLengthSet = true;
            }
        }

        /// <summary>
        /// Sends a custom header to the client as part of the HTTP response. 
        /// </summary>
        /// <param name="headerName">The name of the header to set.</param>
        /// <param name="headerValue">The value of the header to set.</param>
        public void AddHeader(string headerName, string headerValue)
        {
            // AppendHeader adds a new header line rather than replacing one, so calling it twice
            // with the same name sends that header twice.
            HttpContext.Current.Response.AppendHeader(headerName, headerValue);
        }

        /// <summary>
        /// Gets the http data transfer output stream.
        /// </summary>
        public Stream OutputStream
        {
            get
            {
                // Writes go straight to the current ASP.NET response, so the caller must set
                // status and headers before the first write that flushes.
                return HttpContext.Current.Response.OutputStream;
            }
        }

        /// <summary>
        /// Clears all headers from the output stream.
        /// </summary>
        public void Clear()
        {
            // To avoid a .NET managed to unmanaged heap trasition error - do not clean the response headers. 
            // We are not going to use the WDResponse class instance after returning the response.
        }
    }
}
