using System.Collections.Generic;

namespace GalsaZa.WebDAV.Server.Wizard31869.Forms
{
	/// <summary>
	/// Singleton-type class. Stores lists of available users, groups and domains.
	/// </summary>
	sealed class DataSingleton
	{
		private DataSingleton()
		{ }


		/// <summary>
		/// The static initializer creates the only instance, and the private constructor prevents
		/// any other.
		/// </summary>
		static readonly DataSingleton instance = new DataSingleton();
		public static DataSingleton Instance
		{
			get
			{
				return instance;
			}
		}

		//Is used in 'Users and groups' wizard page:
		private List<string> localGroups = null;
		private List<string> localUsers = null;

		//Is used in 'Administrators' wizard page:
		private List<string> domainList = null;

		/// <summary>
		/// The Formed properties are true once a list has been assigned, even an empty one.
		/// Assigning null makes them false again.
		/// </summary>
		public bool DomainListFormed
		{
			get
			{
				return domainList != null;
			}
		}
		
		public List<string> DomainList
		{
			get
			{
				return domainList;
			}
			set
			{
				domainList = value;
			}
		}

		public List<string> LocalGroups
		{
			get
			{
				return localGroups;
			}
			set
			{
				localGroups = value;
			}
		}

		public List<string> LocalUsers
		{
			get
			{
				return localUsers;
			}
			set
			{
				localUsers = value;
			}
		}

		public bool GroupListFormed
		{
			get 
			{
				return localGroups != null;
			}
		}

		public bool UserListFormed
		{
			get
			{
				return localUsers != null;
			}
		}
	}
}
