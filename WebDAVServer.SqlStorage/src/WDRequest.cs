using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Collections.Specialized;
using System.IO;
using System.Security.Principal;
using System.Web.Security;

namespace WebDAVServer.SqlStorage
{
    /// <summary>
    /// Implements IRequest interface to get access to HTTP request information.
    /// </summary>
    public class WDRequest : GalsaZa.WebDAV.Server.Request
    {
        /// <summary>
        /// Requested URL.
        /// </summary>
        public override Uri Url
        {
            get
            {
                // Each property looks up HttpContext.Current on every call instead of caching it,
                // so values always come from the request on the current thread.
                return HttpContext.Current.Request.Url;
            }
        }

        /// <summary>
        /// Gets the ASP.NET application's virtual application root path.
        /// </summary>
        public override string ApplicationPath
        {
            get
            {
                return HttpContext.Current.Request.ApplicationPath;
            }
        }

        /// <summary>
        /// GetMethod, PutMethod, etc.
        /// </summary>
        public override string HttpMethod
        {
            get
            {
                return HttpContext.Current.Request.HttpMethod;
            }
        }

        /// <summary>
        /// HTTP headers.
        /// </summary>
        public override NameValueCollection Headers
        {
            get
            {
                return HttpContext.Current.Request.Headers;
            }
        }

        /// <summary>
        /// MIME type of the HTTP body.
        /// </summary>
        public override string ContentType
        {
            get
            {
                return HttpContext.Current.Request.ContentType;
            }
        }

        /// <summary>
        /// Encoding of the HTTP body.
        /// </summary>
        public override Encoding ContentEncoding
        {
            get
            {
                return HttpContext.Current.Request.ContentEncoding;
            }
        }

        /// <summary>
        /// Size of the HTTP body.
        /// </summary>
        public override long ContentLength
        {
            get
            {
                // The length comes from the request headers. It can be zero when the body is empty
                // or is sent in chunks, so readers should rely on InputStream instead of this
                // count.
                return HttpContext.Current.Request.ContentLength;
            }
        }

        /// <summary>
        /// Body of the request.
        /// </summary>
        public override Stream InputStream
        {
            get
            {
                // The body stream belongs to ASP.NET and is shared by the whole request. Reading
                // it here uses it up for any later reader.
                return HttpContext.Current.Request.InputStream;
            }
        }

        /// <summary>
        /// Gets the raw user-agent string from the client.
        /// </summary>
        public override string UserAgent
        {
            get
            {
                // The value can be null when the client sends no User-Agent header.
                return HttpContext.Current.Request.UserAgent;
            }
        }
    }
}
