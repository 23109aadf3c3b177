using System;
using System.Linq;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.CommandBars;
using System.Windows.Forms;
using System.Resources;
using GalsaZa.WebDAV.Server.Wizard.RegistrationWizard;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.Generator;
using System.IO;
using System.ServiceModel.Security.Tokens;
using System.Management;


namespace GalsaZa.WebDAV.Server.Wizard31869
{
	/// <summary>
	/// Add to existing project wizard entry point.
	/// </summary>
	[ProgId("GalsaZa.WebDAV.Server.Wizard31869")]
	public class Connect : IDTExtensibility2, EnvDTE.IDTCommandTarget
	{
		/// <summary>
		/// Context menu command id.
		/// </summary>
		private const string addWebDAVServerCommandId = "AddGalsaZaWebDAVServerImpl";

		/// <summary>
		/// Context menu command tooltip.
		/// </summary>
		private const string addWebDAVServerCommandTooltip = "Adds WebDAV support to your website. You will be able to drag-and-drop files using your favorite file manager Microsoft Windows Explorer, Mac OS X Finder, etc...";
		
		/// <summary>
		///Visual Studio application object.
		/// </summary>
		private DTE2 applicationObject;

		/// <summary>
		/// Add-in instance.
		/// </summary>
		private AddIn addInInstance;

		/// <summary>
		/// Menu command to insert implementation command relative to.
		/// </summary>
		Guid insertAfterCommandGuid = new Guid("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}");

		/// <summary>
		/// Menu command identifier to insert implementation command relative to.
		/// </summary>
		int insertAfterCommandId = 1130; //"Add New Item..."

		/// <summary>
		/// Add-in context menu item text.
		/// </summary>
		private string GetMenuItemText
		{
			get
			{
				// Example: this starts "Add WebDAV Serv", and AddMenuItem matches existing
				// siblings on those first 15 characters.
				return "Add WebDAV Server Implementation (v[VER])...".Replace("[VER]", LicenseManager.ServerVersion);
			}
		}

		#region IDTExtensibility2 Members
		/// <summary>
		/// Called by Visual Studio only at add-in loading.
		/// </summary>
		/// <param name="application">Root object of DTE object model (DTE2).</param>
		/// <param name="connectMode">Describes how the add-in is being currently loaded.</param>
		/// <param name="addInInst">Object representing the instance of the add-in.</param>
		/// <param name="custom">Used for passing environment-specific data.</param>
		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			try
			{
				applicationObject = (DTE2)application;
				addInInstance = (AddIn)addInInst;

				// Commands and menu items are created only in UI setup mode. Later loads find them
				// already registered.
				if (connectMode == ext_ConnectMode.ext_cm_UISetup)
				{
					CommandBars commandBars = applicationObject.CommandBars as CommandBars;
					Commands2 commands = applicationObject.Commands as Commands2;

					//Add a command to the menu
					Command command = null;
					// VS names the command ProgID + "." + id. Exec and QueryStatus compare against
					// the same full name.
					try
					{
						//First try to get existing command
						//If command is not defined an exception is thrown
						command = applicationObject.Commands.Item(addInInstance.ProgID + "." + Connect.addWebDAVServerCommandId, -1);
					}
					catch  
					{
					}

					if (command == null)
					{
						//Add command if it doesn't exist
						object[] contextGUIDS = new object[] { };
						// Registered as supported and enabled, with text and picture. QueryStatus
						// decides the state per project later.
						command = commands.AddNamedCommand2(addInInstance, Connect.addWebDAVServerCommandId, GetMenuItemText,
							Connect.addWebDAVServerCommandTooltip, false, 1, ref contextGUIDS,
							(int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled,
							(int)vsCommandStyle.vsCommandStylePictAndText,
							vsCommandControlType.vsCommandControlTypeButton); //text + icon here instead of text only.

						// Failure to find the Project menu is not caught here and ends up in the
						// message box below. The Web Project Folder menu is optional.
						AddMenuItem(commandBars, "Project", command);
						try
						{
							AddMenuItem(commandBars, "Web Project Folder", command);
						}
						catch (ArgumentException)
						{
							//This occurs for projects not containing this menu item. Just go on. 
						}
					}
				}
			}
		    catch (System.Exception e)
		    {
		        // Every failure is shown to the user instead of being passed back to VS.
		        MessageBox.Show(e.ToString(), Forms.WizardForm.FormHeader);
		    }
		}


		/// <summary>
		/// Adds menu item to add-in command.
		/// </summary>
		/// <param name="commandBars">All environment menu items.</param>
		/// <param name="commandBarName">Command bar menu item to add command to.</param>
		/// <param name="command">Add-in command to be added.</param>
		void AddMenuItem(CommandBars commandBars, string commandBarName, EnvDTE.Command command)
		{
			// Get the command bar for the specified element to which this command should be added.
			CommandBar elementCommandBarPopup = commandBars[commandBarName];
			// This command is based on a specific element type
			Commands2 commands = applicationObject.Commands as Commands2;

			// Positions are 1-based. If the anchor command is never found, the loop ends at Count
			// + 1 and the item is appended last.
			int iCntrl = 1; // the first position
			// Loop through the controls on the command bar until we reach our InsertAfter element
			for (; iCntrl <= elementCommandBarPopup.Controls.Count; iCntrl++)
			{
				// Get the element's GUID and ID
				string sGuid;
				int id;
				commands.CommandInfo(elementCommandBarPopup.Controls[iCntrl], out sGuid, out id);

				// Check to see if this is the element that the new element should follow
				if (id == insertAfterCommandId && new Guid(sGuid) == insertAfterCommandGuid)
				{
					// Found - add the new element after this one. Leave iCntrl point to the original item.
					do
					{
						// Steps past the anchor and any items whose caption starts like this one,
						// so the new item goes after them.
						iCntrl++;
					} while (iCntrl <= elementCommandBarPopup.Controls.Count && elementCommandBarPopup.Controls[iCntrl].Caption.StartsWith(GetMenuItemText.Substring(0, 15)));
					break;
				}
			}

			// Make the command bar, the position of the command,
			// and a bunch of defaults to add a command and append it after the specified command.
			command.AddControl(elementCommandBarPopup, iCntrl);
		}

		/// <summary>
		/// Called when add-in loading complete.
		/// </summary>
		public void OnStartupComplete(ref Array custom)
		{
		}

		/// <summary>
		/// Called by Visual Studio on add-in shutdown.
		/// </summary>
		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
		{
		}

		/// <summary>
		/// Called when add-in was updated.
		/// </summary>
		public void OnAddInsUpdate(ref Array custom)
		{
		}

		/// <summary>
		/// Called by Visual Studio on environment shutdown.
		/// </summary>
		public void OnBeginShutdown(ref Array custom)
		{
		}
	   
		#endregion

		/// <summary>
		/// Implements the Exec method of the IDTCommandTarget interface.
		/// This is called when the command is invoked.
		/// </summary>
		/// <param name="cmdName">The name of the command to execute.</param>
		/// <param name="executeOption">Describes how the command should be run.</param>
		/// <param name="VariantIn">Parameters passed from the caller to the command handler.</param>
		/// <param name="variantOut">Parameters passed from the command handler to the caller.</param>
		/// <param name="handled">Informs the caller if the command was handled or not.</param>
		/// <seealso cref="QueryStatus"/>
		public void Exec(string cmdName, EnvDTE.vsCommandExecOption executeOption, ref object VariantIn, ref object variantOut, ref bool handled)
		{
			// Reports unhandled for any other command or execution option.
			handled = false;
			if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
			{
				if (cmdName == (addInInstance.ProgID + "." + Connect.addWebDAVServerCommandId))
				{
					handled = true;
					RunWizard();
				}
			}
		}

		/// <summary>
		/// Runs the wizard from a Visual Studio package's menu command: what Exec does for the add-in's command.
		/// </summary>
		/// <param name="application">Root object of DTE object model.</param>
		public void RunVsix(DTE2 application)
		{
			applicationObject = application;
			RunWizard();
		}

		/// <summary>
		/// Starts the wizard for the active project, behind the licence check.
		/// </summary>
		private void RunWizard()
		{
			Project activeProject = getActiveProject();

			if (activeProject == null)
				return;

			// A null license ends the command without a message.
			string license = LicenseManager.GetLicense(false);

			if (license == null)
				return;

			//Start wizard.
			WizardForm wizard = new WizardForm();
			wizard.ProjectFile = activeProject.GetFullPath();
			wizard.Generator = new AddToExistingProjectGenerator(activeProject, license);
			wizard.Project = activeProject;

			// Compares as text. "2.0" is rejected, while "3.5" and "4.0" pass.
			if (String.Compare(wizard.Generator.Params.TargetFramework, "3.5") < 0)
			{
				MessageBox.Show(@"Only framework 3.5 and above is supported", Forms.WizardForm.FormHeader);
				return;
			}

			SetCorrectDotNetVersionBinFolder(wizard.Generator.Params);

			wizard.ShowDialog();
		}

	    internal static void SetCorrectDotNetVersionBinFolder(
	        GalsaZa.WebDav.Server.SampleGenerator.ProcessingParams param)
	    {
	        // Example: target "3.5" turns "…\.Net 4.0\…" into "…\.Net 3.5\…". The new path is kept
	        // only if that file exists, and paths without ".Net 4.0" are left unchanged.
	        string correctDotNetDir = param.PathToGalsaZaWebDavDll.Replace(".Net 4.0", ".Net " + param.TargetFramework);

	        if (File.Exists(correctDotNetDir))
	            param.PathToGalsaZaWebDavDll = correctDotNetDir;
	    }



        /// <summary>
        /// Implements the QueryStatus method of the IDTCommandTarget interface.
        /// This is called when the command's availability is updated
        /// </summary>
        /// <param name="commandName">The name of the command to determine state for.</param>
        /// <param name="neededText">Text that is needed for the command.</param>
        /// <param name="status">The state of the command in the user interface.</param>
        /// <param name="commandText">Text requested by the neededText parameter.</param>
        /// <seealso cref="Exec"/>
		public void QueryStatus(string commandName, EnvDTE.vsCommandStatusTextWanted neededText, ref EnvDTE.vsCommandStatus status, ref object commandText)
		{
			if (neededText == EnvDTE.vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
			{
				if (commandName == (addInInstance.ProgID + "." + Connect.addWebDAVServerCommandId))
				{
					// Starts unsupported so the command stays hidden outside qualifying projects and
					// when no project is selected. Once WebDAV has been added, it is shown but disabled.
					status = vsCommandStatus.vsCommandStatusUnsupported;

		            Project activeProject = getActiveProject();
		            if (activeProject == null)
		                return;
                    var projTypeGuids = activeProject.GetProjectTypeGuids();

                    // A web site qualifies on its own. Other projects need the C# type plus the
                    // web application or Mvc2 type.
                    bool canAdd = projTypeGuids.Contains(EnvDTEProjectType.WebSite) || 
                        (projTypeGuids.Contains(EnvDTEProjectType.CSharp) &&(projTypeGuids.Contains(EnvDTEProjectType.WebApplication)||
                        projTypeGuids.Contains(EnvDTEProjectType.Mvc2)));

				    if (canAdd)
				    {
                        status = vsCommandStatus.vsCommandStatusSupported;

				        if (!AddToExistingProjectGenerator.IsWebDavAlreadyAdded(activeProject))
				            status = status | vsCommandStatus.vsCommandStatusEnabled;
				    }
				}
			}
		}

        private Project getActiveProject()
	    {
	        // Null when there is no DTE or no selected project. Only the first selected project is
	        // used, and a selection that is not a Project yields null.
	        if (applicationObject == null || 
                applicationObject.ActiveSolutionProjects == null || 
                ((object[]) applicationObject.ActiveSolutionProjects).Length < 1)
	            return null;

	        return ((object[]) applicationObject.ActiveSolutionProjects)[0] as Project;
	    }

	}
}
