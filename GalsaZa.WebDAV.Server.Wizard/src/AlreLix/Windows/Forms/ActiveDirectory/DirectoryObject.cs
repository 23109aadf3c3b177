namespace AlreLix.Windows.Forms.ActiveDirectory
{
	/// <summary>
	/// Contains information about an Active Directory object that
	/// is managed by <see cref="DirectoryObjectPickerDialog"/>.
	/// </summary>
	public class DirectoryObject
	{
		/// <summary>
		/// ADsPath of an object.
		/// </summary>
		private readonly string adsPath;

		/// <summary>
		/// Class of an object.
		/// </summary>
		private readonly string className;

		/// <summary>
		/// Name of an object.
		/// </summary>
		private readonly string name;

		/// <summary>
		/// UPN of an object.
		/// </summary>
		private readonly string upn;

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObject"/> class, with a specified 
		/// common name, ADsPath, schema class and UPN.
		/// </summary>
		/// <param name="name">Name of an object.</param>
		/// <param name="path">Path of an object.</param>
		/// <param name="schemaClass">Class of an object.</param>
		/// <param name="upn">User principal name of an object.</param>
		public DirectoryObject(string name, string path, string schemaClass, string upn)
		{
			// All fields are readonly, so an instance never changes after construction. Values are
			// stored exactly as passed, null included, with no checks.
			this.name = name;
			this.adsPath = path;
			this.className = schemaClass;
			this.upn = upn;
		}

		/// <summary>
		/// Gets the Path of an object.
		/// </summary>
		public string Path
		{
			get { return this.adsPath; }
		}

		/// <summary>
		/// Gets the SchemaClassName (class) of an object.
		/// </summary>
		public string SchemaClassName
		{
			get { return this.className; }
		}

		/// <summary>
		/// Gets the Name of an object.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// Gets the UPN of an object.
		/// </summary>
		public string Upn
		{
			// ProcessSelections copies this straight from the selection record, so it may be null
			// when no UPN was returned.
			get { return this.upn; }
		}
	}
}
