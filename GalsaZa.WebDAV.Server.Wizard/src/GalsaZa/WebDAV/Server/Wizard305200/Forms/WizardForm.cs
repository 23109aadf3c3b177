/*
 * Runs a multi-step wizard in which the step controls in views and the sidebar labels in labels
 * are parallel lists, both indexed by current. The load handler builds both lists, adding a
 * leading folder step and a trailing start-action step only when Generator is an
 * AddToExistingProjectGenerator, so the two lists always line up. Next asks the current step to
 * accept its settings, then moves forward or finishes. Back moves back, and both directions pass
 * over any step type listed in TypesToSkip. Generator, ProjectFile and Project must be set before
 * the form loads, because the steps are built from them.
 */
using GalsaZa.WebDav.Server.SampleGenerator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.StepControl;

namespace GalsaZa.WebDAV.Server.Wizard305200.Forms
{
    public partial class WizardForm : Form
    {
        private string projectPath;
        private string projectFile;
        /// <summary>
        /// EnvDTE.wizardResult
        /// </summary>
        public EnvDTE.wizardResult Result { get; private set; }
 
        /// <summary>
        /// The designer controls must exist before the load handler reads the labels' positions.
        /// </summary>
        public WizardForm()
        {
            InitializeComponent();
        }

        private int current = 0;
        /// <summary>
        /// Step views in display order; each index matches the same index in labels.
        /// </summary>
        private readonly List<Xstep> views = new List<Xstep>();
        private readonly List<Label> labels = new List<Label>();
        private StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Each step's help address is this base plus its own fragment, such as "#StorageType".
        /// </summary>
        private Uri helpUrl = new Uri("http://docs.example/server/next_version/vs_wizard");

        private void WizardForm_Load(object sender, EventArgs e)
        {
            try
            {


            // Only this generator gets the folder step, and the same test is repeated below so
            // that labels keeps the same order as views.
            if (Generator is GalsaZa.WebDAV.Server.Wizard305200.Generator.AddToExistingProjectGenerator)
            {
                //add wizard folder navigation 
                views.Add(new StepAspNetControl(ProcessingParams, this.Project, new Uri(this.helpUrl, "#WebDAVServerFolder")));
            }

                views.Add(new Step1Control(ProcessingParams, projectPath,
                    new Uri(this.helpUrl, "#StorageType")));
                views.Add(new Step2Control(ProcessingParams, new Uri(this.helpUrl, "#StandardFeatures")));
                views.Add(new DeltaVOptionsControl(ProcessingParams, new Uri(this.helpUrl, "#DeltaVOptions")));
                views.Add(new Step3Control(ProcessingParams, new Uri(this.helpUrl, "#ExtendedFeatures")));
                views.Add(new Step4Control(ProcessingParams, new Uri(this.helpUrl, "#AuthenticationSettings")));

                if (Generator is GalsaZa.WebDAV.Server.Wizard305200.Generator.AddToExistingProjectGenerator)
                {
                    views.Add(new StartAction(ProcessingParams,this.Project, new Uri(this.helpUrl, "#VSStartAction")));
                }

                // Only the first view is docked here; the others are docked on first show by
                // CurrentShow.
                AddViewToContainer(views[0]);




                if (Generator is GalsaZa.WebDAV.Server.Wizard305200.Generator.AddToExistingProjectGenerator)
                {
                    //add wizard folder navigation 
                    this.labels.Add(lblStepAspNet);
                }
                else
                {
                    this.lblStepAspNet.Visible = false;
                }


                labels.Add(lblStep1);
                labels.Add(lblStep2);
                // The ACL label has no matching view, so it is hidden and kept out of labels to
                // keep the indexes aligned.
                this.lblAclOptions.Visible = false;
                labels.Add(lblDeltaVOptions);
                labels.Add(lblStep3);
                labels.Add(lblStep4);


                if (Generator is GalsaZa.WebDAV.Server.Wizard305200.Generator.AddToExistingProjectGenerator)
                {
                    labels.Add(lblStartAction);
                }
                else
                {
                    lblStartAction.Visible = false;
                }

                // Restacks the visible labels at an even spacing. With the designer positions, dif
                // is 46 - 24 = 22, so label 3 lands at 24 + 66 = 90, and Step1 moves up to 24 when
                // the folder label is hidden.
                int dif = lblStep1.Top - lblStepAspNet.Top;
                for (int i = 0; i < labels.Count; i++)
                {
                    labels[i].Top = lblStepAspNet.Top + dif * i;
                }


            Version assemblyVersion = System.Reflection.Assembly.LoadFrom(this.Generator.Params.PathToGalsaZaWebDavDll).GetName().Version;
            string version = assemblyVersion.ToString(assemblyVersion.Revision == 0 ? 3 : 4);
            this.Text = this.Text + " v" + version;
            CurrentShow();
            CheckFirst();
                // Stays as cancel unless Finish later sets success or failure, so closing the form
                // any other way reports a cancel.
                Result = EnvDTE.wizardResult.wizardResultCancel;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                Close();
            }

        }

        private void AddViewToContainer(Xstep control)
        {
            // The view fills Panel2 but starts hidden until CurrentShow shows it.
            splitContainerVertical.Panel2.Controls.Add((Control)control);
            control.Dock = DockStyle.Fill;
            control.Hide();
        }

       /// <summary>
       /// Static, so every wizard instance shares it; the step types listed here are passed over by
       /// both Next and Back.
       /// </summary>
       internal static List<Type> TypesToSkip = new List<Type>(2);

        private void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
            // A step that rejects its input returns false, and the wizard stays on that step.
            if (!views[current].SetSettings())
                return;

            if (current == views.Count - 1)
            {
                // All buttons are disabled while generation runs, so no click can start a second
                // run or move the step.
                views[current].Enabled = false;
                btnNext.Enabled = btnCancel.Enabled = btnBack.Enabled = false;
                Cursor = Cursors.WaitCursor;
                this.Finish();
                Cursor = Cursors.Default;
                this.Close();
            }
            else
            {
                CurrentHide();
                ++current;

                while (TypesToSkip.Contains(views[current].GetType()))
                {
                    ++current;
                }

                CurrentShow();
                views[current].Entering();
                CheckLast();
            }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void Finish()
        {
            try
            {
                // The generator reports progress through this callback, and each message is added
                // to sb as one line.
                this.Generator.Generate(s => sb.AppendLine(s));

                Result = EnvDTE.wizardResult.wizardResultSuccess;


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                // Generation errors are shown and recorded as the result instead of being thrown,
                // so the Next handler still closes the form.
                Result = EnvDTE.wizardResult.wizardResultFailure;
            }

        }

        /// <summary>
        /// Matches the exact runtime type only, not subclasses, and returns the first match or
        /// null.
        /// </summary>
        private Control GetControlByType(Type type)
        {
            foreach (Control v in views)
                if (v.GetType() == type)
                    return v;
            return null;
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            CurrentHide();
            
            --current;
            while (TypesToSkip.Contains(views[current].GetType()))
            {
                --current;
            }

            CurrentShow();
            views[current].Entering();
            // Going back can only reach the first step, so CheckFirst is used here, while Next
            // uses CheckLast.
            CheckFirst();
        }
      
        private void CheckLast()
        {
            if (current == views.Count - 1)
                btnNext.Text = "Finish";
            else 
                CheckMid();
        }

        private void CheckFirst()
        {
            if (current == 0)
                btnBack.Hide();
            else 
                CheckMid();
        }

        private void CheckMid()
        {
            // Acts only on inner steps, so it restores the Next caption after moving back from the
            // last step.
            if (current > 0 && current < views.Count-1)
            {
                btnBack.Show();
                btnNext.Text = "&Next >";
            }
        }

        private void CurrentShow()
        {
            // Docks views other than the first on their first visit.
            if (!splitContainerVertical.Panel2.Controls.Contains((Control)views[current]))
                AddViewToContainer(views[current]);

            views[current].Show();
            // The bold font copy marks the active step in the sidebar, and CurrentHide restores
            // the regular style.
            labels[current].Font = new Font(labels[current].Font, FontStyle.Bold);
        }

        private void CurrentHide()
        {
            views[current].Hide();
            labels[current].Font = new Font(labels[current].Font, FontStyle.Regular);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Result = EnvDTE.wizardResult.wizardResultCancel;
            this.Close();
        }
        /// <summary>
        /// Path to the project
        /// </summary>
        public string ProjectPath
        {
            get { return projectPath; }
        }
        /// <summary>
        /// Path to the project project file
        /// </summary>
        public string ProjectFile
        {
            get { return projectFile; }
            set
            {
                projectFile = value;
                // Derives the folder from the file, for example C:\a\b.csproj gives C:\a. The load
                // handler passes this folder to Step1Control.
                projectPath = System.IO.Path.GetDirectoryName(projectFile);
            }
        }

        public GalsaZa.WebDAV.Server.Wizard305200.Generator.GeneratorBase Generator { get; set; }

        public ProcessingParams ProcessingParams
        {
            get
            {
                // Reads through Generator, so Generator must be set before anything uses this
                // property.
                return this.Generator.Params;
            }
        }

        private void WizardForm_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            this.Help();
        }

        private void WizardForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            this.Help();
        }

        private void Help()
        {
            try
            {
                // Opens the help address of the step being shown. Any failure to start it is
                // caught, so it does not reach the form.
                string url = views[current].HelpUri.ToString();
                Process.Start(url);
            }
            catch
            {
            }
        }

        internal EnvDTE.Project Project { get; set; }
    }
}
