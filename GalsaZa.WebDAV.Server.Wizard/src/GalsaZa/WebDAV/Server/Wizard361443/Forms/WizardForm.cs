/*
 * Runs a step-by-step wizard that collects settings into the generator's ProcessingParams and then
 * runs the generator. On load it builds an ordered list of step views and a matching list of
 * sidebar labels. The index `current` points into both lists, so the label at the same position is
 * bolded while its view is shown. Next asks the current view to SetSettings before moving on.
 * Reaching StepFinal runs Generate on a worker task while the UI keeps pumping messages, then
 * either advances to the closing view or enters a failed state. Generator, and Project when adding
 * to an existing project, must be set before the form loads; callers read Result after it closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EnvDTE;
using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard361443.Forms.Views;
using GalsaZa.WebDAV.Server.Wizard361443.Generator;
using System.Linq;
using System.IO;
using Process = System.Diagnostics.Process;
using Thread = System.Threading.Thread;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;
using GalsaZa.WebDAV.Server.Wizard31869.StepControl;

namespace GalsaZa.WebDAV.Server.Wizard361443.Forms
{
    public partial class WizardForm : Form
    {
        #region Static Members
        
        internal static string FormHeader = "GalsaZa WebDAV Server Wizard";

        /// <summary>
        /// Any view whose exact type is listed here is stepped over by both Next and Back; because
        /// the list is static, it applies to every form instance.
        /// </summary>
        internal static List<Type> TypesToSkip = new List<Type>(2);

        #endregion

        #region Private Members
            
        /// <summary>
        /// Index into views and labels alike; labels is shorter (StepFinal and TweetControl have no
        /// label), hence the Count checks before each label access.
        /// </summary>
        private int current = 0;
        private string projectPath;
        private string projectFile;
        private readonly List<Xstep> views = new List<Xstep>();
        private readonly List<Label> labels = new List<Label>();
        /// <summary>
        /// Set by GenerationFailed; if StepFinal is entered again while this is true, the form
        /// closes instead of running generation a second time.
        /// </summary>
        private bool generationFailed;
        /// <summary>
        /// Receives every line the generator passes to its logMessage callback.
        /// </summary>
        private StringBuilder sb = new StringBuilder();
        private System.Uri helpUrl = new System.Uri("http://www.product-vendor.example/server/documentation/vs_wizard");
        #endregion

        public WizardForm()
        {
            InitializeComponent();
        }

        private void WizardForm_Load(object sender, EventArgs e)
        {
            try
            {
                // The optional first view depends on the generator kind and hosting mode; when
                // neither applies, the storage-type step is first.
                if (Generator is AddToExistingProjectGenerator)
                    views.Add(new StepAspNetControl(ProcessingParams, Project, new Uri(helpUrl, "#WebDAVServerFolder")));
                else if (ProcessingParams.Hosting == HostingEnvironment.ListenerOnly)
                    views.Add(new StepListenerControl(ProcessingParams, new Uri(helpUrl, "#Listener")));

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
                views.Add(new TweetControl(new Uri(helpUrl, "#TweetStep")));
                

                // Only the first view is placed in the panel here; CurrentShow adds each of the
                // others the first time it is shown.
                AddViewToContainer(views[0]);

                // Labels must line up index by index with views; lblStepAspNet is used only when
                // an optional first view was added. lblAclOptions is hidden and left out because
                // no ACL view is in the list.
                if (Generator is AddToExistingProjectGenerator)
                    labels.Add(lblStepAspNet);
                else if (ProcessingParams.Hosting == HostingEnvironment.ListenerOnly)
                {
                    labels.Add(lblStepAspNet);
                    lblStepAspNet.Text = "General";   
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
                // Restacks the used labels at the designer's gap between the first two (46 - 24 =
                // 22 px), so hidden labels leave no holes; for example, index 2 lands at 24 + 44 =
                // 68.
                int dTop = lblStep1.Top - lblStepAspNet.Top;
                for (int index = 0; index < labels.Count; index++)
                {
                    labels[index].Top = lblStepAspNet.Top + dTop * (index);
                }

                this.Text = FormHeader + " v" + ServerVersion;

                CurrentShow();
                CheckFirst();

                // Starts as cancel, so closing by any path other than a successful generation
                // reports cancel.
                Result = wizardResult.wizardResultCancel;

                // Moves the share box to x = 6 whenever its right edge passes the 180 px left
                // panel.
                if (grboxShare.Right > splitContainerVertical.SplitterDistance)
                    grboxShare.Left = 6;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                Close();
            }
            Thread.Sleep(500);
            BringToFront();
        }

        private string ServerVersion
        {
            get
            {
                var version = Assembly.LoadFrom(Generator.Params.PathToGalsaZaWebDavDll).GetName().Version;
                return version.ToString(version.Revision == 0 ? 3 : 4);
            }
        }

        /// <summary>
        /// Views are docked and hidden on insertion; CurrentShow makes them visible.
        /// </summary>
        private void AddViewToContainer(Xstep control)
        {
            splitContainerVertical.Panel2.Controls.Add(control);
            control.Dock = DockStyle.Fill;
            control.Hide();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
                if (ViewIsLast)
                {
                    Close();
                    return;
                }

                // A view returns false from SetSettings to keep the user on its step.
                if (!views[current].SetSettings())
                    return;

                MoveNextView();

                // Arriving at StepFinal starts generation at once; all three buttons are disabled
                // so nothing can change `current` while Finish pumps messages.
                if (views[current] is StepFinal)
                {
                    if (generationFailed)
                    {
                        Close();
                        return;
                    }

                    btnNext.Enabled = btnBack.Enabled = btnCancel.Enabled = false;
                    Finish();

                    // On success the form advances to the view after StepFinal; a false result
                    // from Generate (stored as cancel) also takes the failure path.
                    if (Result == wizardResult.wizardResultSuccess)
                    {
                        BringToFront();
                        MoveNextView();
                    }
                    else
                        GenerationFailed();
                }
            }
            catch (System.Exception ex)
            {
                // An error on the final step, including one rethrown by Finish, ends in the failed
                // state; one on an earlier step is shown.
                if (views[current] is StepFinal)
                    GenerationFailed();
                else
                    MessageBox.Show(this, ex.Message, FormHeader);
            }
        }

        /// <summary>
        /// Removing the TweetControl that follows makes StepFinal the last view, so the next press
        /// of Next closes the form; Cancel is re-enabled and relabeled Close.
        /// </summary>
        private void GenerationFailed()
        {
            if (views[current + 1] is TweetControl)
                views.RemoveAt(current + 1);

            Result = wizardResult.wizardResultFailure;

            btnCancel.Enabled = true;
            btnCancel.Text = "&Close";
            generationFailed = true;
        }

        private void MoveNextView()
        {
            CurrentHide();
            current++;
            // Skipped views are passed over after the increment; the newly entered view then gets
            // Entering and SetButtons, and CheckLast may still change Next's text afterwards.
            while (TypesToSkip.Contains(views[current].GetType()))
            {
                current++;
            }
            CurrentShow();
            views[current].Entering();
            views[current].SetButtons(btnBack, btnNext, btnCancel);
            CheckLast();
        }

        private bool ViewIsLast
        {
            get { return current == views.Count - 1; }
        }

        /// <summary>
        /// Runs Generate on a thread-pool task and polls every 100 ms, pumping messages so
        /// StepFinal can repaint while the task writes to it. A faulted task makes
        /// generatorTask.Result throw; the catch shows the message, writes error marker lines to
        /// the view and rethrows to btnNext_Click, which then marks the failure.
        /// </summary>
        private void Finish()
        {
            var view = views[current] as StepFinal;
            
            if (view != null)
            {
                bool isGenerated;
                try
                {
                    SetViewCursor(new Control[]{view, panel1}, Cursors.WaitCursor);
                    
                    var generatorTask = Task<bool>.Factory.StartNew(() => 
                    Generator.Generate(
                        logMessage: s => sb.AppendLine(s),
                        view: view));
                    
                    while(!generatorTask.IsCompleted && !generatorTask.IsCanceled && !generatorTask.IsFaulted)
                    {
                        Thread.Sleep(100);
                        Application.DoEvents();
                    }
                    isGenerated = generatorTask.Result;                    
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, FormHeader);
                    PrintMessage(view, ex.ToString());
                    PrintMessage(view, "-=============== ERROR ===============");
                    PrintMessage(view, "-END");
                    throw;
                }
                finally
                {
                    SetViewCursor(new Control[]{view, panel1}, Cursors.Default);
                }

                // A true result maps to success and false maps to cancel.
                Result = isGenerated ? wizardResult.wizardResultSuccess : wizardResult.wizardResultCancel;
            }
        }

        public wizardResult Result { get; private set; }

        /// <summary>
        /// Sets the cursor on each given control and its direct children only; deeper descendants
        /// keep theirs.
        /// </summary>
        private void SetViewCursor(IEnumerable<Control> controls, Cursor cursor)
        {
            foreach (var c in controls)
            {
                c.Cursor = cursor;
                foreach (Control innerC in c.Controls)
                {
                    innerC.Cursor = cursor;
                }
            }
        }

        /// <summary>
        /// Invokes the view's ForwardDelegate with the message through Control.Invoke.
        /// </summary>
        private void PrintMessage(StepFinal view, string message)
        {
            view.Invoke(view.ForwardDelegate, new object[]{message});
        }
        
        /// <summary>
        /// Matches on the exact type, so subclasses don't match; returns the first match or null.
        /// </summary>
        private Control GetControlByType(Type type)
        {
            foreach (var customControl in views)
                if (customControl.GetType() == type)
                    return customControl;
            return null;
        }

        /// <summary>
        /// Mirrors MoveNextView backwards but does not call SetSettings, so edits on the step being
        /// left are not stored; SetButtons is not called either.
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

        /// <summary>
        /// Next reads Finish when the following view is StepFinal; with nine views, that happens at
        /// index 6.
        /// </summary>
        private void CheckLast()
        {
            if (current < views.Count - 1 && views[current + 1] is StepFinal) 
                btnNext.Text = "&Finish";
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

        /// <summary>
        /// Shows Back and restores the Next text only for indices 1 through Count - 3; at StepFinal
        /// and beyond both are left alone.
        /// </summary>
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
            
            // Bolds the label for this index only when one exists, since later views have none.
            if (labels.Count > current)
            {
                labels[current].Font = new System.Drawing.Font(labels[current].Font, FontStyle.Bold);
            }

            // Pumps messages so the newly shown view paints before any further work.
            Application.DoEvents();
            BringToFront();
        }

        private void CurrentHide()
        {
            views[current].Hide();
            MakeCurrentFontRegular();
        }

        private void MakeCurrentFontRegular()
        {
            if (labels.Count > current)
            {
                labels[current].Font = new System.Drawing.Font(labels[current].Font, FontStyle.Regular);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // A success result is kept; anything else, including a failure result, is reported as
            // cancel.
            if (Result != wizardResult.wizardResultSuccess)
                Result = wizardResult.wizardResultCancel;

            Close();
        }

        public string ProjectPath
        {
            get { return projectPath; }
        }

        public string ProjectFile
        {
            get { return projectFile; }
            // Also sets ProjectPath to the file's directory: "C:\src\App\App.csproj" gives
            // "C:\src\App".
            set
            {
                projectFile = value;
                projectPath = Path.GetDirectoryName(projectFile);
            }
        }

        public GeneratorBase Generator { get; set; }

        /// <summary>
        /// Read from Generator on each access, so it throws until Generator is set.
        /// </summary>
        public ProcessingParams ProcessingParams {
            get { return Generator.Params; }
        }

        internal Project Project { get; set; }

        private void WizardForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Help();
        }

        private void WizardForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help();
        }

        /// <summary>
        /// Opens the current view's help URI through the shell; any error is swallowed.
        /// </summary>
        private void Help()
        {
            try
            {
                string url = views[current].HelpUri.ToString();
                System.Diagnostics.Process.Start(url);
            }
            catch { }
        }

        /// <summary>
        /// Builds a feed-share dialog URL; only the caption and description have spaces replaced
        /// with %20.
        /// </summary>
        private void btnFb_Click(object sender, EventArgs e)
        {
            var uri = new StringBuilder();
            uri.Append("https://www.facebook.com/dialog/feed?");
            uri.Append("app_id=YOUR_FACEBOOK_APP_ID&");
            uri.Append("link=https://developers.facebook.com/docs/reference/dialogs/&");
            uri.Append("picture=http://www.product-vendor.example/images/server/facebook/logo_90.png&");
            uri.Append("name=http://www.product-vendor.example/server/&");
            uri.Append("caption=GalsaZa WebDAV server&".Replace(" ", "%20"));

            uri.Append("description=The GalsaZa WebDAV Server Engine can publish data from file system, SQL database, Amazon S3, Azure or any DMS/CMS/CRM. Virtually any storage can be used to keep the files data and hierarchy. You are free to program any required files tree hierarchy.&".Replace(" ", "%20"));
            
            uri.Append("redirect_uri=http://www.product-vendor.example/server/");

            Process.Start(uri.ToString());
        }

        private void btnGp_Click(object sender, EventArgs e)
        {
            Process.Start("https://plus.google.com/share?url=http://www.product-vendor.example/server/");
        }
        

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
