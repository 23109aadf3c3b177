using System;
using System.Collections.Generic;
using System.IO;
using GalsaZa.WebDAV.Server.ResumableUpload;
using System.Data.SqlClient;
using GalsaZa.WebDAV.Server.Response;

namespace WebDAVServer.IisResumable
{
    public partial class Resource : IResumableUpload, IUploadProgress
    {


        /// <summary>
        /// Saves a chunk of content to the resource.
        /// </summary> 
        /// <returns><see cref="WebDAVResponse">WebDAV response</see>.</returns>
        /// <exception cref="LockedException">If resource or any of the underlying hierarchy items are locked.</exception>
        public WebDAVResponse SaveFromStream(long startIndex, long totalContentLength, Stream content, string contentType)
        {
            // Every chunk is refused unless the request carries the lock token, so a locked file
            // cannot be partly overwritten between chunks.
            if (!ClientHasToken)
            {
                return new LockedResponse();
            }

            // WriteContent returns the bytes written by this request only, so completion is judged
            // against startIndex plus that count. For example, startIndex 4096, 1024 bytes saved
            // and a total of 10240 leaves 5120 outstanding.
            long nContentLengthSaved = WriteContent(content, contentType, totalContentLength, startIndex);

            // A short write ends in 308-style resume-incomplete, which lets the client query
            // progress and send the next chunk from where the file now ends.
            if (startIndex + nContentLengthSaved < totalContentLength)
                return new ResumeIncompleteResponse();

            // Zero bytes saved at the full length means nothing new arrived, such as a repeated
            // final chunk or a write skipped because startIndex lay past the file end, so 204 is
            // returned instead of 200.
            if (nContentLengthSaved > 0)
            {
                return new OkResponse();
            }
            else
            {
                return new NoContentResponse();
            }
        }

        /// <summary>
        /// Abort file upload session. 
        /// </summary>
        /// <returns>Returns <see cref="OkResponse">200 OK</see> response.</returns>
        public WebDAVResponse CancelUpload()
        {
            if (!ClientHasToken)
            {
                return new LockedResponse();
            }

            // Nothing on disk or in the database is rolled back here; the partly written "current"
            // file stays in place.
            return new OkResponse(); //cancel request and upload aborted
        }

        /// <summary>
        /// Last chunk modification time UTC.
        /// </summary>
        public DateTime LastChunkSaved
        {
            get
            {
                // Before the first chunk creates the file, the minimum date stands for "no chunk
                // saved yet".
                if (File.Exists(fFilePath))
                {
                    FileInfo fi = new FileInfo(fFilePath);
                    return fi.LastWriteTimeUtc;
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Number of bytes uploaded so far.
        /// </summary>
        public long BytesUploaded
        {
            // Progress is the size of the file on disk, so after an overwrite from offset 0 it
            // drops back to the new length.
            get { return ContentLength; }
        }

        /// <summary>
        /// This is set only by the constructor that takes a length; an instance built with the
        /// other constructor reports 0.
        /// </summary>
        private long totalContentLength;

        /// <summary>
        /// Initial value of Content-Length header.
        /// </summary>
        /// <remarks>
        ///   <para>
        ///       Content-Length header value provided by PUT method if it's not chunked
        ///       otherwise this value must be set to the Content-Length header value provided by initial PUT NRR (No-Resume Required) request. 
        ///   </para>
        /// </remarks>
        public long TotalContentLength
        {
            get
            {
                return this.totalContentLength;
            }
        }

        /// <summary>
        /// Enable or disable CheckIn when last file chunk is uploaded.
        /// </summary>
        /// <example>Use it to force user to include comments when checking in the most recent changes to the 
        /// server.</example>
        /// <remarks>This property can be used to enable or disable automatic file CheckIn 
        /// and the associated UserComments form after uploading the whole file.</remarks>
        public bool CheckInOnFileComplete
        {
            get
            {
                return GetDbField<bool>("CheckinOnFileComplete", false);
            }
            set
            {
                SetDbField("CheckinOnFileComplete", System.Data.SqlDbType.Bit, value);
            }
        }

        /// <summary>
        /// The column name is formatted straight into the SQL text, so callers must pass only fixed
        /// column names and never client input. A missing row or a NULL column yields defaultValue,
        /// and any other value is cast directly to T, so T must match the column's CLR type (bit to
        /// bool, nvarchar to string).
        /// </summary>
        private T GetDbField<T>(string columnName, T defaultValue)
        {
            T result = defaultValue;
            SqlCommand cm = this.fEngine.CreateNewCommand();
            cm.CommandText = string.Format("SELECT {0} FROM Item WHERE ItemId = @ItemId", columnName);
            cm.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = this.fItemId;

            object val = cm.ExecuteScalar();
            if (val != null && !(val is DBNull)) result = (T)val;
            return result;
        }

        /// <summary>
        /// The column name is spliced into the SQL the same way. The update silently affects no row
        /// if the item no longer exists.
        /// </summary>
        private void SetDbField(string columnName, System.Data.SqlDbType type, object value)
        {
            SqlCommand cmd = this.fEngine.CreateNewCommand();
            cmd.CommandText = string.Format("UPDATE Item SET {0} = @value WHERE ItemId = @ItemId", columnName);
            cmd.Parameters.Add("@value", type).Value = value;
            cmd.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = this.fItemId;
            cmd.ExecuteNonQuery();
        }

        #region IUploadProgress Members

        /// <summary>
        /// Returns array with this resource, which is being uploaded. 
        /// </summary>
        public IResumableUpload[] UploadProgress
        {
            get
            {
                // Progress is tracked per file, so the list always holds just this one resource.
                List<IResumableUpload> Items = new List<IResumableUpload>();
                Items.Add(this);
                return Items.ToArray();
            }
        }

        #endregion

    }

}
