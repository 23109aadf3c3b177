using System;
using System.Data;
using System.Data.SqlClient;
using GalsaZa.WebDAV.Server;
using GalsaZa.WebDAV.Server.Response;

namespace WebDAVServer.SqlStorage
{
	/// <summary>
	/// Provides methods to handle client requests for WebDAV LockNull objects.
	/// Handles requests that are targeted to non-existant items. (after MKCOL or LOCK)
	/// </summary>
	public class LockNull : HierarchyItem, ILockNull
	{
		/// <summary>
		/// LockNull constructor
		/// </summary>
		/// <param name="id">Database record ID</param>
		/// <param name="name">Item name</param>
		/// <param name="path">Item path</param>
		/// <param name="created">Item creation date</param>
		/// <param name="modified">Item last modification date</param>
		/// <param name="engine">WebDAV Engine</param>
		public LockNull(int id, string name, string path, DateTime created, DateTime modified, WDEngine engine)
			: base(id, name, path, created, modified, engine)
		{
		}
		#region IHierarchyItem Members

		/// <summary>
		/// Not allowed
		/// </summary>
		/// <param name="folder">Destination IFolder implementation</param>
		/// <param name="destName">Destination item name</param>
		/// <param name="deep">Indicates that item must be copied recursively (according to the Dept HTTP header)</param>
		/// <returns>WebDAV response</returns>
		public override WebDAVResponse CopyTo(IFolder folder, string destName, bool deep)
		{
			// A placeholder holds only a lock and has no content, so it cannot be copied, moved,
			// deleted or have its properties set.
			return new NotAllowedResponse();
		}

		/// <summary>
		/// Not allowed
		/// </summary>
		/// <param name="folder">Destination IFolder interface</param>
		/// <param name="destName">Destination item name</param>
		/// <returns>WebDAV response</returns>
		public override WebDAVResponse MoveTo(IFolder folder, string destName)
		{
			return new NotAllowedResponse();
		}

		/// <summary>
		/// Not allowed
		/// </summary>
		/// <returns>WebDAV response</returns>
		public override WebDAVResponse Delete()
		{
			return new NotAllowedResponse();
		}
		
		/// <summary>
		/// Not allowed
		/// </summary>
		/// <param name="setProps">Properties to be set</param>
		/// <param name="delProps">Properties to be deleted</param>
		/// <returns>WebDAV response</returns>
		public override WebDAVResponse UpdateProperties(Property[] setProps, Property[] delProps)
		{
			return new NotAllowedResponse();
		}

		#endregion

		#region ILockNull Members

		/// <summary>
		/// This method converts lock-null item to resource.
		/// </summary>
		/// <returns>WebDAV response</returns>
		public WebDAVResponse ConvertToResource()
		{
			// Turning a placeholder into a real item needs the token of the lock that created it.
			if (!ClientHasToken)
				return new LockedResponse(); //Client didn't send a token, break.
			using(SqlConnection conn = new SqlConnection(connStr))
			{
				SqlTransaction trans = null;
				conn.Open();
				try
				{
					trans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
					// Only the type code changes, so the row keeps its ID, name and parent, along
					// with anything stored against that ID.
					CreateItemFromLockNull(trans, ID, ItemType.Resource);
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
		/// This method converts lock-null item to folder.
		/// </summary>
		/// <returns>WebDAV response</returns>
		public WebDAVResponse ConvertToFolder()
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
					// After this, the same row is listed as an empty folder.
					CreateItemFromLockNull(trans, ID, ItemType.Folder);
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

		#endregion

		#region inner logic
		private void CreateItemFromLockNull(SqlTransaction trans, int lockNullID, ItemType itemType)
		{
			SqlCommand cmd = trans.Connection.CreateCommand();
			cmd.Transaction = trans;
			cmd.CommandText = "UPDATE Repository SET ItemType = @ItemType WHERE ID = @ID";
			cmd.Parameters.Add("@ItemType", SqlDbType.TinyInt).Value = itemType;
			cmd.Parameters.Add("@ID", SqlDbType.Int).Value = lockNullID;
			cmd.ExecuteNonQuery();
			// The item's own Modified time is updated in the same transaction as the type change.
			this.UpdateModified(trans);
		}

		#endregion
	}
}
