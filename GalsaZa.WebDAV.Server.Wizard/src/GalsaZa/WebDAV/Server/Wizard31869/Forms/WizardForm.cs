/*
 * Runs a multi-step setup dialog. On load it builds an ordered list of step controls and a
 * matching list of side labels. Next and Back then move an index through them, showing one step at
 * a time and bolding its label. Next first asks the current step to accept its settings, and both
 * directions pass over any step whose type is in TypesToSkip. Arriving on the last step runs the
 * generator, collects its log lines in a buffer and records the outcome in Result. Generator and
 * ProjectFile must be set before the form loads, because the steps are built from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;


using Process = System.Diagnostics.Process;
using IWin32Window = System.Windows.Forms.IWin32Window;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.StepControl;
using GalsaZa.WebDAV.Server.Wizard31869.Generator;
using GalsaZa.WebDav.Server.SampleGenerator;
using EnvDTE;
using System.Reflection;
using EnvDTE80;

namespace GalsaZa.WebDAV.Server.Wizard31869.Forms
{
    public partial class WizardForm : Form
    {
        internal static string FormHeader = "GalsaZa WebDAV Server Wizard";

        /// <summary>
        /// Read by the caller after the form closes. Load sets it to cancel, and after that only
        /// Finish, the failure path in btnNext_Click and Cancel change it.
        /// </summary>
        public wizardResult Result { get; private set; }

        /// <summary>
        /// Index into views, and also into labels for every step except the final one, which has no
        /// label.
        /// </summary>
        int current = 0;

        readonly List<Xstep> views = new List<Xstep>();
        readonly List<Label> labels = new List<Label>();

        /// <summary>
        /// Receives every message the generator logs during Finish.
        /// </summary>
        StringBuilder sb = new StringBuilder();

        /// <summary>
        /// This list is static, so a type listed here is skipped by every instance of the form. The
        /// match is on the exact runtime type.
        /// </summary>
        internal static List<Type> TypesToSkip = new List<Type>(2);

        readonly Uri helpUrl = new Uri("http://help.example/server/documentation/vs_wizard");

        public WizardForm()
        {
            InitializeComponent();
        }

        private void WizardForm_Load(object sender, EventArgs e)
        {
            try
            {
                // The ASP.NET folder step and the start action step exist only with this
                // generator. That gives eight views with it and six without it.
                if (Generator is AddToExistingProjectGenerator)
                {
                    views.Add(new StepAspNetControl(ProcessingParams, Project, new Uri(helpUrl, "#WebDAVServerFolder")));
                }
                   
                views.Add(new Step1Control(ProcessingParams, projectPath, new Uri(helpUrl, "#StorageType")));
                views.Add(new Step2Control(ProcessingParams, new Uri(helpUrl, "#StandardFeatures")));
                views.Add(new DeltaVOptionsControl(ProcessingParams, new Uri(helpUrl, "#DeltaVOptions")));
                views.Add(new Step3Control(ProcessingParams, new Uri(helpUrl, "#ExtendedFeatures")));
                views.Add(new Step4Control(ProcessingParams, new Uri(helpUrl, "#AuthenticationSettings")));
                
                if (Generator is AddToExistingProjectGenerator)
                {
                    views.Add(new StartAction(ProcessingParams, Project, new Uri(helpUrl, "#VSStartAction")));
                }

                views.Add(new StepFinal(new Uri(helpUrl, "#FinalStep")));

                // Only the first view is put in the panel here. Each other view is added the first
                // time CurrentShow reaches it.
                AddViewToContainer(views[0]);

                // Labels are added in the same order as the views, so labels[i] names views[i].
                // The ACL label is hidden and never added.
                if (Generator is AddToExistingProjectGenerator)
                {
                    labels.Add(lblStepAspNet);
                }
                else
                {
                    lblStepAspNet.Visible = false;
                }

                labels.Add(lblStep1);

                labels.Add(lblStep2);
                lblAclOptions.Visible = false;
                labels.Add(lblDeltaVOptions);

                labels.Add(lblStep3);
                labels.Add(lblStep4);

                if (Generator is AddToExistingProjectGenerator)
                {
                    labels.Add(lblStartAction);
                }
                else
                {
                    lblStartAction.Visible = false;
                }

                // Restacks the used labels from the top slot using the designer spacing of 46 - 24
                // = 22. Without the ASP.NET step, Storage Type moves to 24, Standard Features to
                // 46, and so on.
                int difference = lblStep1.Top - lblStepAspNet.Top;
                for (int i = 0; i < labels.Count; i++)
                {
                    labels[i].Top = lblStepAspNet.Top + difference * i;
                }

                this.Text = FormHeader + " v" + ServerVersion;
              
                // Shows the first step and hides Back.
                CurrentShow();
                CheckFirst();
                
                Result = wizardResult.wizardResultCancel;
            }
            catch (Exception ex)
            {
                // Any failure while building the steps is shown in full, and the form closes.
                MessageBox.Show(ex.ToString());
                Close();
            }
        }

        private string ServerVersion
        {
            get
            {
                // Loads the assembly file at the path in the generator parameters. If it cannot be
                // loaded, Load falls into its catch and the form closes.
                Version versionFull = Assembly.LoadFrom(Generator.Params.PathToGalsaZaWebDavDll).GetName().Version;
                // For example, "3.2.1540.0" becomes "3.2.1540"; a revision other than 0 stays.
                string strVersion = versionFull.ToString(versionFull.Revision == 0 ? 3 : 4);
                return strVersion;
            }
        }

        private void AddViewToContainer(Xstep control)
        {
            // Each view fills the right panel and starts hidden until CurrentShow makes it
            // visible.
            splitContainerVertical.Panel2.Controls.Add(control);
            control.Dock = DockStyle.Fill;
            control.Hide();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
                // exit
                if (ViewIsLast)
                {
                    Close();
                    return;
                }

                // A step that rejects its input returns false, and the wizard stays on it.
                if (!views[current].SetSettings())
                    return;

                CurrentHide();

                current++;

                // Listed step types are passed over without calling their Entering.
                while (TypesToSkip.Contains(views[current].GetType()))
                {
                    current++;
                }

                CurrentShow();

                // Entering is called after Show on every arrival, whether from Next or Back.
                views[current].Entering();

                CheckLast();

                if (ViewIsLast)
                {
                    if (finished)
                    {
                        Close();
                        return;
                    }

                    // The buttons stay disabled while generation runs; only the failure path
                    // enables Next again.
                    btnNext.Enabled =
                        btnBack.Enabled =
                        btnCancel.Enabled = false;

                    Cursor = Cursors.WaitCursor;

                    Finish();

                    // Reached only when generation did not throw; an exception goes to the catch
                    // and the form stays open.
                    Close();
                }
            }
            catch (Exception ex)
            {

                // After a failure on the last step the form stays open with a Close button, so the
                // log in the final step can still be read. A failing step before it is shown.
                Result = wizardResult.wizardResultFailure;
                if (ViewIsLast)
                {
                    btnNext.Enabled = true;
                    btnNext.Text = "Close";
                    finished = true;
                }
                else
                    MessageBox.Show(this, ex.Message, FormHeader);
            }
            finally
            {
                // The cursor is restored on every path, including the early returns.
                Cursor = Cursors.Default;
            }
            
        }

        private bool ViewIsLast
        {
            get
            {
                return current == views.Count - 1;
            }
        }

        private void Finish()
        {

            // Generation runs only when the current view is a StepFinal. Otherwise Result is left
            // unchanged.
            StepFinal final = views[current] as StepFinal;

            if (final != null)
            {
                bool success;

                try
                {
                    Action<string> logMessage;
                    logMessage = delegate(string s) { sb.AppendLine(s); };
                    success = Generator.Generate(logMessage, final);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, FormHeader);
                    // An error banner and the exception text are sent to the final step through
                    // Invoke with its ForwardDelegate. The exception is then rethrown to
                    // btnNext_Click, which sets Result to failure.
                    final.Invoke(final.ForwardDelegate, "-=============== ERROR ===============");
                    final.Invoke(final.ForwardDelegate, "-END" + ex);
                    throw;
                }

                // A false return from Generate is recorded as cancel, not as failure.
                Result = success ? wizardResult.wizardResultSuccess : wizardResult.wizardResultCancel;
            }
        }

        /// <summary>
        /// Returns the first view whose runtime type equals type exactly, so a subclass does not
        /// match. Returns null if there is none.
        /// </summary>
        private Control GetControlByType(Type type)
        {
            foreach (Control control in views)
                if (control.GetType() == type)
                    return control;

            return null;
        }

        /// <summary>
        /// Works like Next but without SetSettings, so leaving a step backwards does not check its
        /// input.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            CurrentHide();

            current--;

            while (TypesToSkip.Contains(views[current].GetType()))
            {
                current--;
            }

            CurrentShow();

            views[current].Entering();

            CheckFirst();
        }

        private void CheckLast()
        {
            // With eight views, index 6 shows Finish and index 7 shows Close. CheckMid does
            // nothing at the second-to-last index, so Finish stays.
            if (current == views.Count - 2)
                btnNext.Text = "Finish";

            if (ViewIsLast)
                btnNext.Text = "Close";
            else
                CheckMid();
        }

        private void CheckFirst()
        {
            // CheckMid here brings back "Next >" when returning from the Finish step, for example
            // going from 6 back to 5 with eight views.
            if (current == 0)
                btnBack.Hide();
            else
                CheckMid();
        }

        private void CheckMid()
        {
            if (current > 0 && current < views.Count - 2)
            {
                btnBack.Show();
                btnNext.Text = "&Next >";
            }
        }

        private void CurrentShow()
        {
            if (!splitContainerVertical.Panel2.Controls.Contains(views[current]))
                AddViewToContainer(views[current]);

            views[current].Show();
            // The final step has no label, so labels is one shorter than views and this check
            // skips it. The new Font copies the old one and changes only its style.
            if (labels.Count > current)
                labels[current].Font = new System.Drawing.Font(labels[current].Font, FontStyle.Bold);
        }

        private void CurrentHide()
        {
            views[current].Hide();
            MakeCurrentFontRegular();
        }

        private void MakeCurrentFontRegular()
        {
            if (labels.Count > current)
                labels[current].Font = new System.Drawing.Font(labels[current].Font, FontStyle.Regular);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Result = wizardResult.wizardResultCancel;
            Close();
        }

        private string projectPath;
        string projectFile;
        bool finished;

        public string ProjectPath
        {
            get { return projectPath; }
        }

        /// <summary>
        /// Setting the project file also sets ProjectPath to its directory, which Load passes to
        /// the storage type step.
        /// </summary>
        public string ProjectFile
        {
            get { return projectFile; }

            set
            {
                projectFile = value;
                projectPath = Path.GetDirectoryName(projectFile);
            }
        }

        public Generator.GeneratorBase Generator { get; set; }

        public ProcessingParams ProcessingParams
        {
            // Every step is built with this object, so all steps share and fill in the generator's
            // parameters.
            get { return Generator.Params; }
        }

        Project _Project;
        internal Project Project
        {
            get { return _Project; }
            set { _Project = value; }
        }

        private void WizardForm_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            Help();
        }

        private void WizardForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help();
        }

        /// <summary>
        /// Opens the current step's help address through the shell, and any failure to start it is
        /// ignored.
        /// </summary>
        private void Help()
        {
            try
            {
                string uri = views[current].HelpUri.ToString();
                Process.Start(uri);
            }
            catch
            {
                //do nothing
            }
        }
    }
}
