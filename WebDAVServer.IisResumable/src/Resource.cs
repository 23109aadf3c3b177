using GalsaZa.WebDAV.Server;
using GalsaZa.WebDAV.Server.DeltaV;
using GalsaZa.WebDAV.Server.Response;
using GalsaZa.WebDAV.Server.ResumableUpload;
using System;
using System.IO;
using System.Data.SqlClient;
using GalsaZa.WebDAV.Server.Paging;
using System.Data;
using System.Configuration;


namespace WebDAVServer.IisResumable
{
    /// <summary>
    /// Represents a resource (file) in the repository.
    /// </summary>
    public partial class Resource : HierarchyItem, IResource, IVersionableItem, IResumableUpload
    {
        private string fFilePath;  // Current version file path
        private string fItemDir;   // Item's directory path

        /// <summary>
        /// This is read once when the type initializes. A missing or misspelled AutoVersionMode
        /// setting makes every use of Resource fail with a type initializer exception.
        /// </summary>
        private static AutoVersion fAutoVersionMode = (AutoVersion)Enum.Parse(typeof(AutoVersion), ConfigurationManager.AppSettings["AutoVersionMode"]);

        /// <summary>
        /// Initializes a new instance of the <see cref="Resource"></see> class. 
        /// For internal use only.
        /// </summary>
        /// <param name="engine">Repository engine.</param>
        /// <param name="ID">Resource ID.</param>
        /// <param name="name">Resource name.</param>
        /// <param name="path">Resource path.</param>
        /// <param name="created">Resource creation date and time.</param>
        /// <param name="modified">Resource last modification date and time.</param>
        public Resource(WDEngine engine, Guid ID, string name, string path, DateTime created, DateTime modified)
            : base(engine, ID, name, path, created, modified)
        {
            // Each item keeps its own directory named by its id. "current" holds the live content,
            // and version files sit beside it named by their version number.
            fItemDir = HierarchyItem.fRepositoryPath + fItemId;
            fFilePath = fItemDir + "\\current";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Resource"></see> class. 
        /// For internal use only.
        /// </summary>
        /// <param name="engine">Repository engine.</param>
        /// <param name="ID">Resource ID.</param>
        /// <param name="name">Resource name.</param>
        /// <param name="path">Resource path.</param>
        /// <param name="created">Resource creation date and time.</param>
        /// <param name="modified">Resource last modification date and time.</param>
        public Resource(WDEngine engine, Guid ID, string name, string path, DateTime created, DateTime modified, long totalContentLength)
            : this(engine, ID, name, path, created, modified)
        {
            // These repeat the assignments of the chained constructor with the same values, so the
            // paths come out identical.
            fItemDir = HierarchyItem.fRepositoryPath + fItemId;
            fFilePath = fItemDir + "\\current";

            this.totalContentLength = totalContentLength;
        }


        #region IResource Members


        /// <summary>
        /// Gets content MIME type.
        /// </summary>
        public string ContentType
        {
            get
            {
                string contentType = GetDbField<string>("ContentType", null);
                // A stored type takes precedence; otherwise it is guessed from the file extension,
                // with a binary default when the extension is unknown.
                if (String.IsNullOrEmpty(contentType))
                    contentType = MimeType.GetMimeType(System.IO.Path.GetExtension(fName)) ?? "application/octet-stream";
                return contentType;
            }
        }

        /// <summary>
        /// Gets current file content length.
        /// </summary>
        public long ContentLength
        {
            get
            {
                // A resource whose upload has not yet started reports 0 instead of throwing.
                if (File.Exists(fFilePath))
                {
                    FileInfo fi = new FileInfo(fFilePath);
                    return fi.Length;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Writes the content of this resource to output <see cref="Stream"/>.
        /// </summary>
        /// <param name="output">Stream which to write to.</param>
        /// <param name="byteStart">Start byte of range to write. First byte of the file is 0.</param>
        /// <param name="count">The number of bytes to write.</param>
        /// <remarks>This method is used to send the file to client. You may also override <see cref="GetInputStream"/> method instead of this method.</remarks>
        /// <returns><see cref="WebDAVResponse">WebDAV response</see>.</returns>
        public WebDAVResponse WriteToStream(Stream output, long byteStart, long count)
        {
            // Reads are capped at 1 MB so a large range never loads whole into memory. The cast to
            // int is safe because the read size is never above BLOCK_SIZE.
            long BLOCK_SIZE = 1024 * 1024;

            FileInfo fi = new FileInfo(fFilePath);
            byte[] buff = new byte[BLOCK_SIZE];
            int nReadBytes;

            using (FileStream mReader = fi.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                mReader.Seek(byteStart, SeekOrigin.Begin);

                // The loop stops when count reaches 0, since a read of 0 bytes then returns 0, or
                // at end of file. A range past the end therefore sends fewer bytes than asked for,
                // without an error.
                while ((nReadBytes = mReader.Read(buff, 0, ((count > BLOCK_SIZE) ? (int)BLOCK_SIZE : (int)count)) ) > 0)
                {
                    // Now we will write all what we read to output
                    // If the output stream closes, an exception will be thrown
                    try
                    {
                        output.Write(buff, 0, nReadBytes);
                    }
                    catch (System.Net.HttpListenerException ex)
                    {
                        //Browser downloading file closes stream after chunk is downloaded end sends request with different byteStart.
                        if (ex.ErrorCode == 1229 || ex.ErrorCode == 64)
                        { // The local network connection was closed.   //64: The specified network name is no longer available. 
                            // The client dropping the connection mid-download is treated as a
                            // normal end, so range-resuming downloaders do not log errors.
                            return new OkResponse();
                        }
                        throw;
                    }
                    // The remaining count shrinks so the last read asks for only the bytes left.
                    // With count 2.5 MB the reads are 1 MB, 1 MB, then 0.5 MB.
                    count -= nReadBytes;
                }
            }
            return new OkResponse();
        }


        /// <summary>
        /// Saves content of the resource summary to a new or existing resource item.
        /// </summary> 
        /// <param name="content">Resource content.</param>
        /// <param name="contentType">Resource type</param>
        /// <returns><see cref="WebDAVResponse">WebDAV response</see>.</returns>
        /// <exception cref="LockedException">If resource or any of the underlying hierarchy items are locked.</exception>
        public WebDAVResponse SaveFromStream(Stream content, string contentType)
        {
            // Since IResumableUpload is implemented, the engine sends uploads to the chunked
            // overload, so this path is never used.
            throw new NotImplementedException("We implement IResumableUpload so this method should not be called.");
        }

        #endregion

        /// <summary>
        /// Write content to disk.
        /// </summary>
        /// <param name="content">New content.</param>
        /// <param name="length">New content length.</param>
        /// <param name="contentType">Content type.</param>
        /// <param name="startIndex">Specifies the offset in the stream at which to begin writing. 0 means first byte.</param>
        /// <returns>The number of bytes written.</returns>
        public long WriteContent(Stream content, string contentType, long totalLength, long startIndex)
        {
            //We increase script timeout o allow client to upload large files.
            // The maximum file size that can be transferred is determined by the timeout value. 
            // By default, the request timeout is 90 seconds. Consider that the physical connection has to be able to support 
            // the size of the file to be transferred in this time period (at least 20 MBps for a 1 GB file in 90 seconds). 
            // This value becomes the time in which the client computer has to send the complete request, including all attachments. 
            // We recommend that you use the ScriptTimeout property to specify the execution time-out.
            System.Web.HttpContext.Current.Server.ScriptTimeout = int.MaxValue;

            // The metadata is updated before any bytes are written, so the stored total and type
            // show the upload in progress even if the transfer fails partway.
            SqlCommand cmd = this.fEngine.CreateNewCommand();
            long BytesWritten = 0;

            // Make sure the directory for the file exists

            if (!Directory.Exists(fItemDir))
            {
                Directory.CreateDirectory(fItemDir);
            }

            // This is the copy buffer size. Each block is flushed at once, so the file length on
            // disk, which is what BytesUploaded reports, keeps up with the bytes received.
            int BLOCK_SIZE = 1 * 1024 * 1024;

            // We won't fail if this is NULL, but its nice to be complete and correct
            cmd.CommandText = "UPDATE Item SET Modified = GETUTCDATE(), TotalContentLength = @TotalContentLength, "
                + " ContentType = @ContentType WHERE ItemId = @ItemId;";
            // A null content type is stored as SQL NULL, and the ContentType getter then falls
            // back to the extension guess.
            cmd.Parameters.AddWithValue("@ContentType", (object)contentType ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@ItemId", ItemId); 
            cmd.Parameters.AddWithValue("@TotalContentLength", totalLength);
            cmd.ExecuteNonQuery();


            // We should overwrite the file, otherwise TotalLength header won't be available on the client. BUG in WebDAV Redirector
            if (startIndex == 0)
            {
                // Starting again at offset 0 truncates old content, so a shorter re-upload leaves
                // no stale tail from the previous file.
                File.Delete(fFilePath);
            }

            FileStream fs = null;
            try
            {
                FileInfo fi = new FileInfo(fFilePath);
                fs = fi.Open(FileMode.OpenOrCreate, FileAccess.Write);
                // A chunk may not leave a hole in the file. For example, a 1000-byte file with
                // startIndex 2000 writes nothing and returns 0, so the caller reports progress and
                // the client can resume from 1000.
                if (fs.Length < startIndex) // If file length is less than startIndex, ignore request to transfer data.
                {
                    return 0;
                }
                // A startIndex below the current length overwrites from that point, and bytes past
                // the new data stay until a later chunk covers them.
                fs.Seek(startIndex, SeekOrigin.Begin); // If we uploading data in chunks and client restarts transfer from unknown position, we will overwrite old data.

                byte[] mEventBinary = new byte[BLOCK_SIZE];
                int nReadBytes;

                while ((nReadBytes = content.Read(mEventBinary, 0, BLOCK_SIZE)) > 0)
                {
                    fs.Write(mEventBinary, 0, nReadBytes);
                    fs.Flush();
                    BytesWritten += nReadBytes;
                }


                
                SqlCommand cmd1 = this.fEngine.CreateNewCommand();

                cmd1.CommandText = "UPDATE Item SET                                                                                                                                              \r\n" +
                                    "                         IsComplete = @IsComplete\r\n" +
                                    "                  WHERE ItemId = @ItemId";
                
                cmd1.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = ItemId;

                SqlParameter parIsComplete = cmd1.Parameters.Add("@IsComplete", System.Data.SqlDbType.Bit); //If Total content length is unknown.

                // With a known total, the file is complete when this chunk ends exactly at the
                // total, for example startIndex 8192, 2048 written, total 10240. With a negative,
                // unknown total, the upload counts as done once the stream is fully read.
                parIsComplete.Value = (totalLength >= 0) ? startIndex + BytesWritten == totalLength : nReadBytes == 0;

                cmd1.ExecuteNonQuery();

            }
            finally
            {
                // The handle is closed even when the early return or a failed read leaves the
                // method, so the next chunk can open the file.
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return BytesWritten;
        }

        /// <summary>
        /// Writes an empty content. This method is used by PUT method to write file size 0.
        /// </summary>
        /// <param name="contentType">New content type.</param>
        public void WriteEmptyContent(string contentType)
        {
            SqlCommand cmd1 = this.fEngine.CreateNewCommand();

            // Make sure the directory for the file exists

            if (!Directory.Exists(fItemDir))
            {
                Directory.CreateDirectory(fItemDir);
            }

            // We won't fail if this is NULL, but its nice to be complete and correct
            cmd1.CommandText = "UPDATE Item SET Modified = GETUTCDATE(), ContentType = @ContentType, TotalContentLength = 0, IsComplete = 1 WHERE ItemId = @ItemId";

            SqlParameter p = cmd1.Parameters.Add("@ContentType", System.Data.SqlDbType.NVarChar);
            p.Value = (object)contentType ?? DBNull.Value;

            cmd1.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = ItemId;
            cmd1.ExecuteNonQuery();

            // We are overwriting the file, otherwise TotalLength header won't be available on the client
            if (File.Exists(fFilePath))
            {
                File.Delete(fFilePath);
            }

            // CreateNew is safe to use here because any earlier file was just deleted. It leaves a
            // zero-length "current" file, so ContentLength and reads both see an empty file.
            FileStream fs = new FileStream(fFilePath, FileMode.CreateNew);
            fs.Close();
        }


        /// <summary>
        /// Copies this item to another folder.
        /// </summary> 
        /// <param name="folder">Destination folder.</param>
        /// <param name="destName">Destination name.</param>
        /// <param name="deep">This parameter is ignored.</param>
        /// <returns><see cref="WebDAVResponse">WebDAV response</see>.</returns>
        /// <exception cref="ForbiddenException">If source or destination hierarchy item is a system folder.</exception>
        /// <exception cref="ForbiddenException">If destination folder is not empty when deleting isn't allowed.</exception>
        /// <exception cref="ConflictException">If path parameter specifies a file or folder instead of a collection, or WebDAV server cannot create the folders specified in path parameter.</exception>
        /// <exception cref="LockedException">If source or destination hierarchy item is locked or pa</exception> 
        public override WebDAVResponse CopyTo(IFolder folder, string destName, bool deep)
        {
            Folder destFolder = folder as Folder;
            // Only folders of this repository can receive a copy; any other IFolder gives 409.
            if (destFolder == null) return new ConflictResponse();  // The parent of the destination is absent

            if (!destFolder.ClientHasToken) return new LockedResponse();

            HierarchyItem destItem = destFolder.FindChild(destName);
            if (destItem != null)
            {
                // An existing folder target is replaced only when DelWhenReplace allows it, and
                // only if the client holds tokens for the whole subtree before anything is
                // removed.
                if (HierarchyItem.DelWhenReplace && destItem is IFolder)
                {
                    Folder del = destItem as Folder;
                    if (!del.ClientHasTokenForTree())
                        return new LockedResponse();

                    del.RemoveTree();
                    CopyThisItem(destFolder, null, destName);
                    return new NoContentResponse();
                }
                else if (destItem is IResource)
                {
                    if (destItem.ClientHasToken)
                    {
                        // An existing file target is overwritten in place, and the copy reuses its
                        // item instead of creating a new one.
                        CopyThisItem(null, destItem, destName);
                        return new NoContentResponse();
                    }
                    else
                        return new LockedResponse();
                }
                else
                    return new ConflictResponse();
            }

            // With no existing target, a new item is created, so 201 is returned instead of 204.
            CopyThisItem(destFolder, null, destName);
            return new CreatedResponse();
        }

        /// <summary>
        /// Deletes this item.
        /// </summary> 
        /// <returns><see cref="NoContentResponse">204 No Content</see> response.</returns> 
        /// <exception cref="ForbiddenException">If this is a system folder, lock-token, version-controlled resource (folder) or working resource.</exception>
        /// If this method can't verify that versionable resource is checked-in.
        /// <exception cref="LockedException">If item or any of its children (in case of the collection) isn't locked.</exception> 
        /// <exception cref="PreconditionFailedException">If method can't verify that versionable resource is checked-in.</exception> 
        public override WebDAVResponse Delete()
        {
            Folder parFolder = Parent as Folder;
            if (parFolder == null) return new ConflictResponse();

            // Deleting changes the parent's membership, so both the parent's lock and the item's
            // own lock must be satisfied.
            if (!parFolder.ClientHasToken) return new LockedResponse();  // HdrIf header doesn't contains a token for the parent folder

            if (!ClientHasToken) return new LockedResponse(); // HdrIf header doesn't contains a token for this resource

            DeleteThisItem(parFolder);
            return new NoContentResponse();
        }

        /// <summary>
        /// Moves this item to another folder.
        /// </summary>
        /// <remarks>Method must verify that versionable, non-version-controlled resource is checked-out.</remarks>
        /// <param name="folder">Destination folder.</param>
        /// <param name="destName">Destination name.</param>
        /// <returns><see cref="WebDAVResponse">WebDAV response</see>.</returns>
        /// <exception cref="ForbiddenException">If this is a system folder.</exception>
        /// <exception cref="ConflictException">If destination folder is not empty and deletion isn't allowed.</exception>
        /// <exception cref="ConflictException">If path parameter specifies a file or folder instead of a collection, or WebDAV Server cannot create the folders specified in path parameter.</exception>
        /// <exception cref="LockedException">If source or destination hierarchy item is locked or parent folder of the source or destination item is locked.</exception> 
        public override WebDAVResponse MoveTo(IFolder folder, string destName)
        {
            Folder destFolder = folder as Folder;
            if (destFolder == null) return new ConflictResponse();  // The parent of the destination is absent

            Folder srcFolder = Parent as Folder;
            if (srcFolder == null) return new ConflictResponse();  // Can't remove this folder. 

            // A move changes the source and destination folders and the item itself, so all three
            // tokens must be present before anything is touched.
            if (!ClientHasToken || !destFolder.ClientHasToken || !srcFolder.ClientHasToken) return new LockedResponse();

            HierarchyItem destItem = destFolder.FindChild(destName);
            if (destItem != null)
            {
                if (HierarchyItem.DelWhenReplace && destItem is IFolder)
                {
                    Folder del = destItem as Folder;
                    if (!del.ClientHasTokenForTree())
                        return new LockedResponse();

                    del.RemoveTree();
                    MoveThisItem(destFolder, destName, srcFolder);
                    return new NoContentResponse();
                }
                else if (destItem is IResource)
                {
                    // Rare case. DELETE won't be called because in MOVE we set Overwrite to False.
                    // So, if destination exists it's clinet's error and we must not be here. 
                    WebDAVResponse r = destItem.Delete();
                    if (!r.IsSuccess) return r;

                    MoveThisItem(destFolder, destName, srcFolder);
                    return new NoContentResponse();
                }
                else
                    return new ConflictResponse();
            }

            MoveThisItem(destFolder, destName, srcFolder);
            return new CreatedResponse();
        }

        #region IVersionableItem Members

        /// <summary>
        /// Gets the version history associated with this version-controlled resource.
        /// </summary> 
        public IHistory VersionHistory
        {
            get
            {
                SqlCommand command = fEngine.CreateNewCommand();

                // Check existence in DB
                command.CommandText = "SELECT VersionId FROM Version WHERE ItemId = @ItemId";
                command.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = fItemId;

                // The item counts as version-controlled only if at least one Version row exists
                // for it.
                if (command.ExecuteScalar() != null)
                    return new VersionHistory(fEngine, fItemId, this.Path + "?history");
                else
                    return null;
            }
        }

        /// <summary>
        /// Creates a new <see cref="AutoVersion.CheckoutCheckin">DeltaV version</see>.
        /// </summary>
        /// <remarks>
        ///   <para>
        ///     GalsaZa WebDAV Server Engine always calls <see cref="CheckOut"/> method before CheckIn.
        ///     However other clients can call these methods separately, i.e. the CheckIn request can be issued
        ///     without having issued a preceding CheckOut request.
        ///   </para>
        ///   <para>
        ///     Make sure to update the following properties during the checkin operation:
        ///     <list type="bullet">
        ///       <item>DAV:predecessor-set</item>
        ///       <item>DAV:version-name</item>
        ///       <item>DAV:creator-displayname</item>
        ///       <item>DAV:comment</item>
        ///     </list>
        ///   </para>
        /// </remarks> 
        /// <param name="newVersionUrl">This parameter must get the URL 
        /// of the new version, if the checkin was successful. 
        /// </param>
        /// <remarks>
        ///     GalsaZa.WebDAV.Server will call <c>Item.Cloneable.CreatorDisplayName = value</c>
        ///     before calling Checkin to to set creator's display name. 
        ///     Use <c>VersionControl.CurrentUserName</c> to get current user name, i.e.:
        ///     <code>Item.Cloneable.CreatorDisplayName = CurrentUserName;</code>
        /// </remarks>
        public WebDAVResponse CheckIn(out string newVersionUrl)
        {
            if (!ClientHasToken)
            {
                newVersionUrl = String.Empty;
                return new LockedResponse();
            }

            // A resource not under version control records no version, but its checked-out flag is
            // still cleared below.
            if (VersionHistory != null)
            {
                SqlCommand command = fEngine.CreateNewCommand();

                Version curVersion = this.VersionHistory.CurrentVersion as Version;
                System.Diagnostics.Debug.Assert(curVersion != null);

                // The new version follows the current one, for example current 3 makes 4. The
                // numbers come from reading the current version here, so two check-ins at once
                // could choose the same number.
                int verNumber = curVersion.VersionNumber + 1;

                string newVersUrl = Version.CreateVersionPath(this.fPath, verNumber);

                // With no logged-in user the column name itself goes into the SELECT, so the
                // item's stored creator is copied; otherwise the bound parameter is used.
                string creatorDisplayName = string.IsNullOrEmpty(HierarchyItem.CurrentUserName)
                    ? "CreatorDisplayName"
                    : "@CreatorDisplayName"; //leave name of the current version if user isn't logged in.

                command.CommandText = "SET @Identity = NEWID() INSERT INTO Version (ItemId, VersionId, VersionNumber, Name, Comment, CreatorDisplayName, ContentType, Created)"
                    + " SELECT @ItemId, @Identity, @VersionNumber, Name, Comment, " + creatorDisplayName + ", ContentType, GETUTCDATE() FROM Item WHERE ItemId = @ItemId";

                command.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = fItemId;
                command.Parameters.Add("@VersionNumber", System.Data.SqlDbType.Int).Value = verNumber;
                if (!string.IsNullOrEmpty(HierarchyItem.CurrentUserName))
                    command.Parameters.Add("@CreatorDisplayName", System.Data.SqlDbType.NVarChar).Value = HierarchyItem.CurrentUserName;

                SqlParameter p = command.Parameters.Add("@Identity", System.Data.SqlDbType.UniqueIdentifier);
                p.Direction = System.Data.ParameterDirection.Output;

                command.ExecuteNonQuery();

                // The insert has to run before Comment is cleared, because the new version copies
                // the comment from the Item row.
                command.Parameters.Clear();

                command.CommandText = "UPDATE Item SET Comment = '' WHERE ItemId = @ItemId";
                command.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = fItemId;
                command.ExecuteNonQuery();

                // The output parameter is read only after execution, and it keeps its value after
                // Parameters.Clear because the variable still holds it.
                Guid versionId = (Guid)p.Value;

                // Copy custom properties
                command.CommandText = "INSERT INTO VersionProperty (VersionId, Name, Namespace, PropVal)"
                    + " SELECT @VersionId, Name, Namespace, PropVal FROM Property WHERE ItemID = @ItemID";
                command.Parameters.Add("@VersionId", System.Data.SqlDbType.UniqueIdentifier).Value = versionId;
                command.ExecuteNonQuery();

                // The version file is a copy of "current", named by the version number. File.Copy
                // fails if that file already exists.
                File.Copy(fFilePath, fItemDir + "\\" + verNumber);

                newVersionUrl = newVersUrl;
            }
            else
            {
                newVersionUrl = Path;
            }

            // Set item as not checked out.
            SetResourceCheckedOut(false);
            
            return new OkResponse();
        }

        /// <summary>
        /// Marks a version-controlled resource as checked-out.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         This method is rarely used, since <see cref="CheckIn"/> method is called instead of it.
        ///     </para>
        /// </remarks>
        /// <exception cref="LockedException">Item is locked.</exception>
        /// <returns>WebDAV response.</returns> 
        public WebDAVResponse CheckOut()
        {
            if (!ClientHasToken) return new LockedResponse();

            // From now on the item is checked out.
            SetResourceCheckedOut(true);

            return new OkResponse();
        }

        /// <summary>
        /// Restores the content and dead properties of a checked-out version-controlled resource 
        /// from the content and dead properties of the most recent version.
        /// </summary>
        /// <remarks>
        ///   <para>
        ///     <see cref="GalsaZa.WebDAV.Server.HttpMethod.Unlock"/> request causes UNCHECKOUT when <see cref="AutoVersion"/> it is set to
        ///     <see cref="AutoVersion.CheckinUncheckoutLockCheckoutUnlock"/> or AutoVersion.CheckoutUnlockedLockCheckout.
        ///   </para>
        /// </remarks>
        /// <exception cref="LockedException">Item is locked.</exception>
        /// <returns>WebDAV response.</returns> 
        public WebDAVResponse UnCheckOut()
        {
            if (!ClientHasToken) return new LockedResponse();

            if (VersionHistory != null)
            {
                // The file and properties come back from the newest version, and the changes made
                // while checked out are discarded.
                Version current = (Version)this.VersionHistory.CurrentVersion;

                SqlCommand command = fEngine.CreateNewCommand();

                // Delete all old properties
                command.CommandText = "DELETE FROM Property WHERE ItemID = @ItemID";
                // @ItemId and @ItemID bind to the same parameter because SQL Server parameter
                // names are case-insensitive under the usual collations.
                command.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = fItemId;
                command.ExecuteNonQuery();

                // Copy dead properties from the last version.
                command.CommandText = "INSERT INTO Property (ItemId, Name, Namespace, PropVal) SELECT @ItemId, Name, Namespace, PropVal FROM VersionProperty WHERE VersionId = @VersionId";
                command.Parameters.Add("@VersionId", System.Data.SqlDbType.UniqueIdentifier).Value = current.VersionId;
                command.ExecuteNonQuery();

                // Restore file from the last version.
                File.Copy(current.FilePath, fFilePath, true);
            }

            // Item is checked in.
            SetResourceCheckedOut(false);

            return new OkResponse();
        }

        /// <summary>
        /// Sets the content and dead properties of the version-controlled resource identified 
        /// by the version selector to the content and dead properties of a specified version.
        /// </summary>
        /// <remarks>
        ///   <para>Method must verify the that item isn't locked by calling <see cref="Resource.ClientHasToken"/>.</para> 
        ///   <para>Method must verify the that resource isn't version-controlled resource or working resource.</para>
        ///   <para>Before updating VERSION-NAME property, method must throw an exception if resource isn't checked-out.</para>
        /// </remarks>
        /// <param name="version">Version</param>
        /// <exception cref="LockedException">Item is locked.</exception>
        /// <returns>WebDAV response.</returns>
        public WebDAVResponse UpdateToVersion(IVersion version)
        {
            if (!ClientHasToken) return new LockedResponse();

            Version destVer = version as Version;
            // Only versions of this same item can be restored; a version from another history
            // gives 409.
            if (destVer.ItemId != fItemId) return new WebDAVResponse(409, "Conflict"); // The DAV: source element MUST specify a version belonging to the version history of the version controlled resource specified by the request URL. Versions must be identified by their DAV:version-history and DAV:version-name

            SqlCommand command = fEngine.CreateNewCommand();

            Version currVer = (Version)this.VersionHistory.CurrentVersion;
            // Restoring never rewrites history. It adds a new version whose content and properties
            // are copied from the chosen version.
            int verNumber = currVer.VersionNumber + 1;

            command.CommandText =
                "SET @Identity = NEWID() INSERT INTO Version (ItemId, VersionId, VersionNumber, Name, Comment, CreatorDisplayName, ContentType, Created)"
                + " SELECT @ItemId, @Identity, @VersionNumber, Name, Comment, CreatorDisplayName, ContentType, GETUTCDATE() FROM Item WHERE ItemId = @ItemId";

            command.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = fItemId;
            command.Parameters.Add("@VersionNumber", System.Data.SqlDbType.Int).Value = verNumber;

            SqlParameter p = command.Parameters.Add("@Identity", System.Data.SqlDbType.UniqueIdentifier);
            p.Direction = System.Data.ParameterDirection.Output;

            command.ExecuteNonQuery();

            Guid newVerId = (Guid)p.Value;
            command.Parameters.Clear();

            // Reset properties to the given version's ones
            command.CommandText = "DELETE FROM Property WHERE ItemID = @ItemID";
            command.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = fItemId;
            command.ExecuteNonQuery();

            command.CommandText = "INSERT INTO Property (ItemId, Name, Namespace, PropVal) SELECT @ItemId, Name, Namespace, PropVal FROM VersionProperty WHERE VersionId = @VersionId";
            command.Parameters.Add("@VersionId", System.Data.SqlDbType.UniqueIdentifier).Value = destVer.VersionId;
            command.ExecuteNonQuery();

            // Save current version props
            command.CommandText = "INSERT INTO VersionProperty (VersionId, Name, Namespace, PropVal) SELECT @NewVerId, Name, Namespace, PropVal FROM VersionProperty WHERE VersionId = @VersionId";
            // Parameters are cleared because this statement binds @NewVerId and no longer needs
            // @ItemId.
            command.Parameters.Clear();
            command.Parameters.Add("@VersionId", System.Data.SqlDbType.UniqueIdentifier).Value = destVer.VersionId;
            command.Parameters.Add("@NewVerId", System.Data.SqlDbType.UniqueIdentifier).Value = newVerId;
            command.ExecuteNonQuery();

            // Restore content
            File.Copy(destVer.FilePath, fFilePath, true);
            File.Copy(destVer.FilePath, fItemDir + "\\" + verNumber);

            return new OkResponse();
        }

        /// <summary>
        /// How to handle automatic version creation.
        /// </summary> 
        public AutoVersion AutoVersion
        {
            get
            {
                SqlCommand command = fEngine.CreateNewCommand();

                command.CommandText = "SELECT AutoVersion FROM Item WHERE ItemId = @ItemId";
                command.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = this.ItemId;

                // The cast unboxes the column value directly. A NULL column or a missing row fails
                // here instead of giving a default.
                AutoVersion enumVal = (AutoVersion)command.ExecuteScalar();

                return enumVal;
            }

            set
            {
                SqlCommand command = fEngine.CreateNewCommand();
                command.CommandText = "UPDATE Item SET AutoVersion = @AutoVersion WHERE ItemId = @ItemId";
                command.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = fItemId;
                command.Parameters.Add("@AutoVersion", System.Data.SqlDbType.Int).Value = (int)value;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns TRUE if the resource is checked out.
        /// </summary> 
        public bool CheckedOut
        {
            get
            {
                return this.GetDbField<bool>("CheckedOut", false);
            }
        }

        /// <summary>
        /// Puts the resource under version control.
        /// </summary> 
        /// <param name="enable">If TRUE, puts the resource under version control, if FALSE, removes from version control.</param> 
        public WebDAVResponse PutUnderVersionControl(bool enable)
        {
            const string CURRENT_FILE = "current";

            // Enabling is done only once. Calling it again on an item already under version
            // control changes nothing and returns 200.
            if (enable && VersionHistory == null)
            {
                //Save automatic version mode to DB.
                this.AutoVersion = fAutoVersionMode;

                SqlCommand command = fEngine.CreateNewCommand();

                command.CommandText = "SET @Identity = NEWID() INSERT INTO Version (ItemId, VersionId, VersionNumber, Name, Comment, CreatorDisplayName, ContentType, Created)"
                    + " SELECT @ItemId, @Identity, 1, Name, Comment, @CreatorDisplayName, ContentType, GETUTCDATE() FROM Item WHERE ItemId = @ItemId";

                command.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = fItemId;
                command.Parameters.Add("@CreatorDisplayName", System.Data.SqlDbType.NVarChar).Value = HierarchyItem.CurrentUserName;

                SqlParameter p = command.Parameters.Add("@Identity", System.Data.SqlDbType.UniqueIdentifier);
                p.Direction = System.Data.ParameterDirection.Output;

                command.ExecuteNonQuery();

                Guid versionId = (Guid)p.Value;

                // Copy custom properties

                command.CommandText = "INSERT INTO VersionProperty (VersionId, Name, Namespace, PropVal)"
                    + " SELECT @VersionId, Name, Namespace, PropVal FROM Property WHERE ItemID = @ItemID";

                command.Parameters.Clear();
                command.Parameters.Add("@VersionId", System.Data.SqlDbType.UniqueIdentifier).Value = versionId;
                command.Parameters.Add("@ItemID", System.Data.SqlDbType.UniqueIdentifier).Value = fItemId;
                command.ExecuteNonQuery();

                SetResourceCheckedOut(false);
                // Version 1 is a snapshot of the current content, stored as file "1" in the item
                // directory.
                File.Copy(fFilePath, fItemDir + "\\1");
            }
            else if (!enable)
            {
                SqlCommand command = fEngine.CreateNewCommand();

                // Cascade deletion, all version properties will also be removed
                command.CommandText = "DELETE FROM Version WHERE ItemId = @ItemId";
                command.Parameters.Add("@ItemId", System.Data.SqlDbType.UniqueIdentifier).Value = fItemId;
                command.ExecuteNonQuery();

                string[] fileNames = Directory.GetFiles(fItemDir);
                foreach (string fileName in fileNames)
                {
                    // Every version file is removed and only "current" is kept. The match is by
                    // suffix, so any other file name ending in "current" is kept as well.
                    if (!fileName.EndsWith(CURRENT_FILE)) File.Delete(fileName);
                }
                return new NoContentResponse();
            }

            return new OkResponse();
        }

        /// <summary>
        /// The CHECKIN DURING UNLOCK property defines if the file will be checked in when the LOCK is removed on the resource.
        /// </summary> 
        public bool AutoCheckIn
        {
            get
            {
                return GetDbField<bool>("CheckinDuringUnlock", false);
            }
            set
            {
                SetDbField("CheckinDuringUnlock", System.Data.SqlDbType.Bit, value);
            }
        }

        /// <summary>
        /// The comment of the last version creation, null if the resource doesn't have any version.
        /// </summary> 
        public string Comment
        {
            get
            {
                return GetDbField<string>("Comment", null);
            }
            set
            {
                SetDbField("Comment", System.Data.SqlDbType.NVarChar, value);
            }
        }

        /// <summary>
        /// The display name of the creator of the last version, null if the resource doesn't have any version.
        /// </summary>
        /// <remarks>
        ///     GalsaZa.WebDAV.Server library will set property <c>Item.Cloneable.CreatorDisplayName = value</c>.
        ///     Use <c>VersionControl.CurrentUserName</c> to get current user name, i.e.:
        ///     <code>Item.Cloneable.CreatorDisplayName = CurrentUserName;</code>
        /// </remarks> 
        public string CreatorDisplayName
        {
            get
            {
                return GetDbField<string>("CreatorDisplayName", null);
            }
            set
            {
                SetDbField("CreatorDisplayName", System.Data.SqlDbType.NVarChar, value);
            }
        }

        /// <summary>
        /// This only changes the flag and does not create a version or restore anything.
        /// </summary>
        private void SetResourceCheckedOut(bool value)
        {
            SetDbField("CheckedOut", System.Data.SqlDbType.Bit, value);
        }

        #endregion

        /// <summary>
        /// Removes resources directory.
        /// </summary>
        internal void RemoveFromDisk()
        {
            // Files are deleted first because Directory.Delete without recursion fails on a
            // directory that is not empty. Subdirectories are not expected here.
            if (Directory.Exists(fItemDir))
            {
                string[] FileNames = Directory.GetFiles(fItemDir);
                foreach (string FileName in FileNames)
                {
                    File.Delete(FileName);
                }
                Directory.Delete(fItemDir);
            }
        }

    }
}
