using System;
using System.Linq;
using System.Windows.Forms;

namespace GalsaZa.WebDAV.Server.Wizard31869.Forms
{
    /// <summary>
    /// Represents a single wizard step. Inherits .NET user control.
	/// The design-time behavior of a user control is inherited from its base control class.
	/// Custom user controls inherit from System.Windows.Forms.Control or one of its derived 
	/// classes, such as System.Windows.Forms.UserControl. Most default functionality 
	/// for a user control is ready to use from its base class.
    /// </summary>
    public class Xstep : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Safe link to runtime wizard parameters.
        /// </summary>
        protected GalsaZa.WebDav.Server.SampleGenerator.ProcessingParams pParams;


		private Uri helpUri;

		/// <summary>
		/// Link to user manual page with information regarding thos page.
		/// </summary>
		public Uri HelpUri
		{
			get
			{
				return this.helpUri;
			}
			// The setter is private, so the help link is fixed once the step is constructed.
			private set
			{
				this.helpUri = value;
			}
		}

        /// <summary>
        /// Do nothing.
        /// </summary>
        private Xstep()
        { 
        }
        /// <summary>
        /// Create new instance of Xstep object.
        /// </summary>
		/// <param name="helpUrl">Link to user manual page with information regarding thos page.</param>
        public Xstep(Uri helpUrl)
		{
			// Every public construction supplies a help link; the parameterless constructor is
			// private.
			this.HelpUri = helpUrl;
        }

        /// <summary>
        /// Store user input data so it will be processed or rised exception if any error occurred during ingect.
        /// Override in derieved class if necessary.
        /// </summary>
        public virtual bool SetSettings()
        {
			// The base step stores nothing and always reports success. Derived steps override this
			// to keep their input.
			return true;
        }

        /// <summary>
        /// Called when user switch to this page by clicking 'NEXT>' badge, so user input data may be refreshed in this method.
        /// Override in derieved class if necessary.
        /// </summary>
        public virtual void Entering()
        {
        }

        /// <summary>
        /// Called with the wizard's buttons each time the form moves on to this step, so the step may change them.
        /// Override in derieved class if necessary.
        /// </summary>
        public virtual void SetButtons(Button back, Button next, Button cancel)
        {
        }
    }
}
