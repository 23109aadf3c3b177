using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using GalsaZa.WebDAV.Server;
using GalsaZa.WebDAV.Server.Response;

namespace WebDAVServer.SqlStorage
{
	/// <summary>
	/// Provides methods to handle client requests for WebDAV folders.
	/// </summary>
	public class Folder : HierarchyItem, IFolder, IFolderLock
	{
		/// <summary>
		/// Folder constructor
		/// </summary>
		/// <param name="id">Database record ID</param>
		/// <param name="name">Item name</param>
		/// <param name="path">Item path</param>
		/// <param name="created">Item creation date</param>
		/// <param name="modified">Item last modification date</param>
		/// <param name="engine">WebDAV Engine</param>
		public Folder(int id, string name, string path, DateTime created, DateTime modified, WDEngine engine)
			: base(id, name, path, created, modified, engine)
		{
		}

		#region IFolder Members

		/// <summary>
		/// Returns all children of the folder
		/// </summary>
		/// <remarks>
		/// When called, the method must return an array of IHierarchyItem interfaces 
		/// promoted to the derived interfaces if applicable(f.e. if an item is a folder
		/// the item returned must also implement IFolder).
		/// This method is called internally.
		/// </remarks>
		public IHierarchyItem[] Children
		{
			get
			{
				// Rows are turned into the matching item type, promoted as the engine expects, so
				// callers can test with "is IFolder" or "as Folder".
				ArrayList children = new ArrayList();
				using(SqlConnection conn = new SqlConnection(connStr))
				{
					conn.Open();
					SqlCommand cmd = conn.CreateCommand();
					// Only direct children are read; an empty folder yields an empty array, never
					// null.
					cmd.CommandText = "SELECT ID, ItemType, Name, Created, Modified FROM Repository WHERE Parent = @Parent";
					cmd.Parameters.Add("@Parent", SqlDbType.Int).Value = this.ID;
                    using(SqlDataReader reader = cmd.ExecuteReader())
					while(reader.Read())
					{
						int id = reader.GetInt32(reader.GetOrdinal("ID"));
						// ItemType is stored as a byte, so the cast relies on the enum values
						// matching the stored codes. A row with any other code is skipped without
						// error.
						ItemType itemType = (ItemType)reader.GetByte(reader.GetOrdinal("ItemType"));
						string name = reader.GetString(reader.GetOrdinal("Name"));
						DateTime created = reader.GetDateTime(reader.GetOrdinal("Created"));
						DateTime modified = reader.GetDateTime(reader.GetOrdinal("Modified"));

						switch(itemType)
						{
							case ItemType.Resource:
								children.Add(new Resource(id, name, path + name, created, modified, engine));
								break;
							case ItemType.Folder:
								// Folder paths end with "/" and file paths do not. Children build
								// their own paths by appending to this one, e.g. "/docs/" + "a" +
								// "/" gives "/docs/a/".
								children.Add(new Folder(id, name, path + name + "/", created, modified, engine));
								break;
							case ItemType.LockNull:
								children.Add(new LockNull(id, name, path + name, created, modified, engine));
								break;
						}
					}
				}
				return children.ToArray(typeof(IHierarchyItem)) as IHierarchyItem[];
			}
		}

		/// <summary>
		/// This method is called when resource creation is requested by the client (PUT request)
		/// </summary>
		/// <param name="resourceName">Name of the resource to create</param>
		/// <returns>What resource creation response is</returns>
		public WebDAVResponse CreateResource(string resourceName)
		{
			// A PUT into a locked folder needs the client's lock token; without it nothing is
			// written.
			if (!ClientHasToken)
				return new LockedResponse();
			using(SqlConnection conn = new SqlConnection(connStr))
			{
				SqlTransaction trans = null;
				conn.Open();
				try
				{
					// The insert and the parent's Modified update run in one transaction, so a
					// failure leaves neither behind.
					trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
					CreateChild(trans, resourceName, ItemType.Resource);
					trans.Commit();
				}
				catch
				{
					if(trans != null)
						trans.Rollback();
					// Rolls back, then rethrows so the engine reports the error instead of a
					// Created response.
					throw;
				}
			}
			return new CreatedResponse();
		}
		
		/// <summary>
		/// This method is called when folder creation is requested by the client (MKCOL request)
		/// </summary>
		/// <param name="folderName">Name of the folder to create</param>
		/// <returns>What folder creation response is</returns>
		public WebDAVResponse CreateFolder(string folderName)
		{
			if (!ClientHasToken)
				return new LockedResponse(); //Client didn't send a token, break.
			using(SqlConnection conn = new SqlConnection(connStr))
			{
				SqlTransaction trans = null;
				conn.Open();
				try
				{
					trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
					CreateChild(trans, folderName, ItemType.Folder);
					trans.Commit();
				}
				catch
				{
					if(trans != null)
						trans.Rollback();
					throw;
				}
			}
			return new CreatedResponse();
		}
		
		/// <summary>
		/// Creates a non existent item
		/// </summary>
		/// <remarks>
		/// This method is called before locking item, if file cannot be locked because 
		/// it doesn't exist.
		/// </remarks>
		/// <param name="newItemName">New item name</param>
		/// <param name="lockInfo">Lock reference</param>
		/// <returns>Response</returns>
		public WebDAVResponse CreateLockNull(string newItemName, ref LockInfo lockInfo)
		{
			LockInfo[] activeLocks = this.ActiveLocks;
			// The lock checks are skipped when the folder has no active locks.
			if(activeLocks.Length > 0)
			{
				for(int i = 0; i < activeLocks.Length; i++)
				{
					// A deep lock on this folder blocks the new placeholder unless both locks are
					// shared. An exclusive request under a shared deep lock is still refused.
					if(activeLocks[i].Deep && !(lockInfo.Shared && activeLocks[i].Shared))
						return new LockedResponse();
				}
				// Shared deep locks still require the client to hold this folder's token.
				if(!this.ClientHasToken)
					return new LockedResponse();
			}
			HierarchyItem lockNullItem;
			using(SqlConnection conn = new SqlConnection(connStr))
			{
				SqlTransaction trans = null;
				conn.Open();
				try
				{
					trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
					// CreateChild returns a LockNull object for this item type, so lockNullItem is
					// set whenever no exception was thrown.
					lockNullItem = CreateChild(trans, newItemName, ItemType.LockNull);
					trans.Commit();
				}
				catch
				{
					if(trans != null)
						trans.Rollback();
					throw;
				}
			}
			// The lock is applied after the commit, so the placeholder row already exists when
			// Lock runs.
			lockNullItem.Lock(ref lockInfo);
			return new CreatedResponse();
		}

		#endregion

		#region IHierarchyItem Members

		/// <summary>
		/// Copies properties and this item only to destination folder (called by CopyTo after existance checks)
		/// </summary>
		/// <param name="folder">Destination IFolder implementation</param>
		/// <param name="destName">Destination item name</param>
		/// <param name="deep">Indicates that item must be copied recursively (according to the Depth HTTP header)</param>
		/// <returns>Copy method result (created/no content)</returns>
		public override WebDAVResponse CopyTo(IFolder folder, string destName, bool deep)
		{
			Folder destFolder = folder as Folder;
			// Copying is only supported between folders of this same SQL store.
			if (destFolder == null)
				return new ConflictResponse();	//Destination folder doesn't implement Folder stucture.

			if (!destFolder.ClientHasToken)	//If destination is locked, user must have token to move.
				return new LockedResponse();

			IHierarchyItem item = destFolder.FindChild(destName);
			if(item != null) //If item with such name already exists in dest folder
			{
				// An existing file at the target is deleted and replaced. An existing folder is
				// merged into, with its children copied over it.
				if(HierarchyItem.DelWhenReplace &&  item is IResource)//If delete when replace option is set and destination is not folder.
				{ //This is done like this for WEBDAV conformance. (according to standard)
					WebDAVResponse delResp = item.Delete();
					if(!delResp.IsSuccess)
						return delResp;
					// destFolder now points to the new copy, so the children loop below writes
					// into it.
					destFolder = CopyThisItem(destFolder, null, destName);
				}
				else //If such item already exists and it cannot be deleted
				{
					destFolder = item as Folder;
					if(destFolder == null)
						return new ConflictResponse();
				}
			}
			else
			{
				destFolder = CopyThisItem(destFolder, null, destName);
			}

			MultistatusResponse resp = new MultistatusResponse();
			if(deep)
			{
				// Each child failure is recorded against the source path and the loop continues,
				// so one bad child does not stop the rest.
				IHierarchyItem[] children = this.Children;
				for(int i = 0; i < children.Length; i ++)
				{
					IHierarchyItem item1 = children[i];
					HierarchyItem item2 = item1 as HierarchyItem;
					WebDAVResponse resp2 = item2.CopyTo(destFolder, item1.Name, deep);
					if(!resp2.IsSuccess)
					{
						resp.AddResponses(new ItemResponse(item2.Path, resp2));
						continue;
					}
					MultistatusResponse mp = resp2 as MultistatusResponse;
					if(mp != null)
						resp.AddResponses(mp.Responses);
				}
			}

			// Any collected failure turns the whole result into a multistatus, even when the
			// folder itself was copied.
			if(resp.Responses.Length > 0)
				return resp;

			// Created when the target was new, NoContent when an existing item was replaced or
			// merged into.
			if(item == null)
			{
				return new CreatedResponse();
			}
			else
			{
				return new NoContentResponse();
			}
		}

		/// <summary>
		/// Moves properties and this item only to destination folder (called by MoveTo after existance checks)
		/// </summary>
		/// <remarks>
		/// This method handles creation and deletion.
		/// </remarks>
		/// <param name="folder">Destination IFolder implementation</param>
		/// <param name="destName">Destination item name</param>
		/// <returns>Copy method result (created/no content)</returns>
		public override WebDAVResponse MoveTo(IFolder folder, string destName)
		{
			Folder destFolder = folder as Folder;
			if (destFolder == null)
				return new ConflictResponse(); //Destination folder doesn't implement Folder stucture.

			Folder sourceFolder = this.Parent as Folder;
			if (sourceFolder == null)
				return new ConflictResponse(); //Root cannot be moved

			// A move changes the source, its parent and the target folder, so the client needs a
			// token for all three.
			if(!this.ClientHasToken || !destFolder.ClientHasToken || !sourceFolder.ClientHasToken)
				return new LockedResponse();

			IHierarchyItem item = destFolder.FindChild(destName);
			if(item != null) //If item with such name already exists in dest folder
			{
				if(HierarchyItem.DelWhenReplace && item is IResource)
				{ //If delete replace option is set and destination is not folder.
					//This is done like this for WEBDAV conformance. (according to standard)
					WebDAVResponse delResp = item.Delete();
					if(!delResp.IsSuccess)
						return delResp;
					destFolder = CopyThisItem(destFolder, null, destName);
				}
				else //If such item already exists and it cannot be deleted
				{
					destFolder = item as Folder;
					if(destFolder == null)
						return new ConflictResponse();
				}
			}
			else
			{
				destFolder = CopyThisItem(destFolder, null, destName);
			}

			MultistatusResponse resp = new MultistatusResponse();
			// Children are moved one by one into the new folder. The source folder is deleted only
			// after all of them succeed.
			IHierarchyItem[] children = this.Children;
			for(int i = 0; i < children.Length; i ++)
			{
				IHierarchyItem item1 = children[i];
				HierarchyItem item2 = item1 as HierarchyItem;
				WebDAVResponse resp2 = item2.MoveTo(destFolder, item1.Name);
				if(!resp2.IsSuccess)
				{
					resp.AddResponses(new ItemResponse(item2.Path, resp2));
					continue;
				}
				MultistatusResponse mp = resp2 as MultistatusResponse;
				if(mp != null)
					resp.AddResponses(mp.Responses);
			}

			// On any child failure the source folder and the remaining children stay in place.
			// Children that did move stay at the target.
			if(resp.Responses.Length > 0)
				return resp;

			if(item == null)
			{
				DeleteThisItem();
				return new CreatedResponse();
			}
			else
			{
				DeleteThisItem();
				return new NoContentResponse();
			}
		}

		/// <summary>
		/// Deletes this item including properties and fires event.
		/// </summary>
		/// <returns>OK(NonContet) or Multistatus if some children coudn't have been deleted</returns>
		public override WebDAVResponse Delete()
		{
			// The root has no Folder parent, so it can never be deleted.
			Folder parent = this.Parent as Folder;
			if(parent == null)//root cannot be deleted
				return new ConflictResponse();

			if(!parent.ClientHasToken)
				return new LockedResponse();

			if(!this.ClientHasToken)
				return new LockedResponse();

			MultistatusResponse resp = new MultistatusResponse();
			// Children are deleted before this row. If any child fails, this folder remains, along
			// with everything that could not be removed.
			IHierarchyItem[] children = this.Children;
			for(int i = 0; i < children.Length; i ++)
			{
				IHierarchyItem item1 = children[i];
				HierarchyItem item2 = item1 as HierarchyItem;
				WebDAVResponse resp2 = item2.Delete();
				if(!resp2.IsSuccess)
				{
					resp.AddResponses(new ItemResponse(item2.Path, resp2));
					continue;
				}
				MultistatusResponse mp = resp2 as MultistatusResponse;
				if(mp != null)
					resp.AddResponses(mp.Responses);
			}

			if(resp.Responses.Length > 0)
				return resp;
			DeleteThisItem();
			return new NoContentResponse();
		}

		#endregion

		#region inner logic

		/// <summary>
		/// Returns null when no child has that name. If several rows match, only the first one read
		/// is used.
		/// </summary>
		internal HierarchyItem FindChild(string childName)
		{
			HierarchyItem item = null;
			using(SqlConnection conn = new SqlConnection(connStr))
			{
				conn.Open();
				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandText = "SELECT ID, ItemType, Name, Created, Modified FROM Repository WHERE Parent = @Parent AND Name = @Name";
				cmd.Parameters.Add("@Parent", SqlDbType.Int).Value = this.ID;
				cmd.Parameters.Add("@Name", SqlDbType.NVarChar).Value = childName;
				using(SqlDataReader reader = cmd.ExecuteReader())
				if(reader.Read())
				{
					int id = reader.GetInt32(reader.GetOrdinal("ID"));
					ItemType itemType = (ItemType)reader.GetByte(reader.GetOrdinal("ItemType"));
					string name = reader.GetString(reader.GetOrdinal("Name"));
					DateTime created = reader.GetDateTime(reader.GetOrdinal("Created"));
					DateTime modified = reader.GetDateTime(reader.GetOrdinal("Modified"));

					switch(itemType)
					{
						case ItemType.Resource:
							item = new Resource(id, name, path + name, created, modified, engine);
							break;
						case ItemType.Folder:
							item = new Folder(id, name, path + name + "/", created, modified, engine);
							break;
						case ItemType.LockNull:
							item = new LockNull(id, name, path + name, created, modified, engine);
							break;
					}
				}
			}
			return item;
		}

		/// <summary>
		/// Removes the whole subtree depth first without lock checks or responses. Each folder's
		/// children go before the folder's own row.
		/// </summary>
		internal void RemoveTree()
		{
			IHierarchyItem[] children = this.Children;
			for(int i = 0; i < children.Length; i ++)
			{
				IHierarchyItem item1 = children[i];
				Folder folder = item1 as Folder;
				if(folder != null)
					folder.RemoveTree();
				else
					(item1 as HierarchyItem).DeleteThisItem();
			}
			this.DeleteThisItem();
		}

		/// <summary>
		/// True only if the client holds a token for this folder and for every item below it. The
		/// walk stops at the first miss.
		/// </summary>
		internal bool ClientHasTokenForTree()
		{
			if(!this.ClientHasToken)
				return false;
			IHierarchyItem[] children = this.Children;
			for(int i = 0; i < children.Length; i ++)
			{
				IHierarchyItem item1 = children[i];
				Folder folder = item1 as Folder;
				if(folder != null)
				{
					if(!folder.ClientHasTokenForTree())
						return false;
				}
				else
				{
					if(!(item1 as HierarchyItem).ClientHasToken)
						return false;
				}
			}
			return true;
		}

		private HierarchyItem CreateChild(SqlTransaction trans, string childName, ItemType itemType)
		{
			SqlCommand cmd = trans.Connection.CreateCommand();
			cmd.Transaction = trans;
			// @@IDENTITY returns the last identity made in this session, which includes any made
			// by triggers on the insert.
			cmd.CommandText = "INSERT INTO Repository (Name, Created, Modified, Parent, ItemType) VALUES(@Name, GETUTCDATE(), GETUTCDATE(), @Parent, @ItemType);SELECT @Identity = @@IDENTITY";
			cmd.Parameters.Add("@Name", SqlDbType.NVarChar).Value = childName;
			cmd.Parameters.Add("@Parent", SqlDbType.Int).Value = ID;
			cmd.Parameters.Add("@ItemType", SqlDbType.TinyInt).Value = itemType;
			SqlParameter p = cmd.Parameters.Add("@Identity", SqlDbType.Int);
			p.Direction = ParameterDirection.Output;
			cmd.ExecuteNonQuery();
			int childID = (int)p.Value;
			// Adding a child counts as a change to this folder, so its Modified time is updated in
			// the same transaction.
			this.UpdateModified(trans);

			switch(itemType)
			{
				case ItemType.Resource:
					return new Resource(childID, childName, path + childName, DateTime.UtcNow, DateTime.UtcNow, engine);
				case ItemType.Folder:
					// For a folder, null is returned, so callers must not use the result for
					// folders.
					return null;
				case ItemType.LockNull:
					return new LockNull(childID, childName, path + childName, DateTime.UtcNow, DateTime.UtcNow, engine);
			}
			return null;
		}
		#endregion
	}
}
