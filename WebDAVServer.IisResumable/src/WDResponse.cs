using System;
using System.Text;
using System.Web;
using System.IO;

namespace WebDAVServer.IisResumable
{
    /// <summary>
    /// Enables text output to be written through an HTTP response stream.
    /// </summary>
    /// <remarks>
    ///<para><c>GalsaZa.WebDAV.Server</c> library works with <see cref="GalsaZa.WebDAV.Server.IStream"/> stream to send the data rather than 
    /// Response.Write() method. You need to provide this wrapper around Response.Write() method or use Response.Filter property 
    /// to write data directly to the response stream. 
    /// Response.Filter property usually used to append and prepend data to the response stream, so we recommend to write this wrapper.
    ///</para>
    ///<para>Use <see cref="OutputStream"/> class to send the data in binary format.</para>
    /// </remarks>
    public class WDResponse : GalsaZa.WebDAV.Server.IResponse
    {
        /// <summary>
        /// Retrieves or sets the status code of the output returned to the client.
        /// </summary>
        public int StatusCode
        {
            // Every member forwards to HttpContext.Current, so this wrapper works only on the
            // request thread while a context exists.
            get { return HttpContext.Current.Response.StatusCode; }
            set{ HttpContext.Current.Response.StatusCode = value; }
        }

        /// <summary>
        /// Retrieves or sets the status code of the response.
        /// </summary>
        public string StatusDescription
        {
            set { HttpContext.Current.Response.StatusDescription = value; }
        }

        /// <summary>
        /// Sets encoding when "Content-Type" header is sent to the client. 
        /// </summary>
        public Encoding ContentEncoding
        {
            set { HttpContext.Current.Response.ContentEncoding = value; }
        }

        /// <summary>
        /// Sets the content-type header.
        /// </summary>
        public string ContentType
        {
            set { HttpContext.Current.Response.ContentType = value; }
        }

        /// <summary>
        /// Content-Length is appended rather than set, so a second assignment would add a duplicate
        /// header. The flag makes only the first value count, and later ones are ignored.
        /// </summary>
        bool contentLengthSet = false;
        /// <summary>
        /// Sets "Content-Length" HTTP header
        /// </summary>
        public long ContentLength
        {
            set
            {
                if (!contentLengthSet)
                    HttpContext.Current.Response.AppendHeader("Content-Length", value.ToString());
                
                contentLengthSet = true;
            }
        }

        /// <summary>
        /// Adds an HTTP header to the output stream.
        /// </summary>
        /// <param name="headerName">The name of the header to send.</param>
        /// <param name="headerValue">The value of the header to send.</param>
        public void AddHeader(string headerName, string headerValue)
        {
            // AppendHeader adds another instance of the header even when one with the same name is
            // already present.
            HttpContext.Current.Response.AppendHeader(headerName, headerValue);
        }

        /// <summary>
        /// Returns the stream that WebDAV library will use to send the data to the client.
        /// </summary>
        public Stream OutputStream
        {
            // Data written here goes to the client through ASP.NET buffering, unless buffering is
            // turned off elsewhere.
            get { return HttpContext.Current.Response.OutputStream; }
        }

        /// <summary>
        /// Clears output buffers. Called by WebDAV library before writing an output.
        /// </summary>
        public void Clear()
        {
        }

    }

}
