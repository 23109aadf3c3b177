/*
 * A wizard step for choosing the storage type, a storage folder and whether sample files are
 * copied into it. The constructor presets the controls from the shared ProcessingParams.
 * SetSettings validates the folder, shows a message and returns false on the first problem, and
 * writes all three choices back only when every check passes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalsaZa.WebDav.Server.SampleGenerator;
using GalsaZa.WebDAV.Server.Wizard31869.Forms;
using GalsaZa.WebDAV.Server.Wizard4_0_2416;

namespace GalsaZa.WebDAV.Server.Wizard31869.StepControl
{
    /// <summary>
    /// "Storage Type": where the server keeps its files. Sets Storage, RepositoryPath (an absolute
    /// folder, by default App_Data\WebDav\Storage in the project) and PopulateWithSampleData.
    /// </summary>
    public class Step1Control : Xstep
    {
        private readonly RadioButton[] rbStorages;
        private readonly TextBox tbRepository;
        private readonly CheckBox ckBoxSampleData;

        public Step1Control(ProcessingParams processingParams, string projectPath, Uri helpUrl)
            : base(helpUrl)
        {
            pParams = processingParams;
            StepControls.Caption(this, "Select where the WebDAV server stores its files and folders:");
            // Each radio button carries its StorageType in Tag. The constructor uses Tag to check
            // the current type, and SetSettings uses it to read the chosen type back.
            rbStorages = new[]
            {
                StepControls.Add(this, new RadioButton { Tag = StorageType.FileSystem }, "File system: files and folders in the storage folder"),
                StepControls.Add(this, new RadioButton { Tag = StorageType.FileAndFolder }, "Files and folders, with their permissions, in the storage folder"),
                StepControls.Add(this, new RadioButton { Tag = StorageType.ActiveDirectory }, "A folder for each Active Directory user in the storage folder"),
            };
            // First throws when pParams.Storage is not one of these three values, so only these
            // values may reach this step.
            rbStorages.First(rb => (StorageType)rb.Tag == pParams.Storage).Checked = true;
            StepControls.Add(this, new Label(), "Storage folder:");
            // A null projectPath gives the relative path App_Data\WebDav\Storage. SetSettings then
            // refuses it as not rooted until the user enters an absolute path.
            tbRepository = StepControls.Add(this, new TextBox(), pParams.RepositoryPath ?? Path.Combine(projectPath ?? "", "App_Data\\WebDav\\Storage"));
            ckBoxSampleData = StepControls.Add(this, new CheckBox { Checked = pParams.PopulateWithSampleData }, "Populate the storage with sample files");
        }

        public override bool SetSettings()
        {
            // The checks go from empty, to invalid characters, to relative path, to missing drive.
            // Each failure returns before pParams is touched.
            string path = tbRepository.Text.Trim();
            if (path.Length == 0)
            {
                MessageBox.Show(this, RS.SpecifyFolder, WizardForm.FormHeader);
                return false;
            }
            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                MessageBox.Show(this, RS.ErrorPathInvalidChars, WizardForm.FormHeader);
                return false;
            }
            if (!Path.IsPathRooted(path))
            {
                MessageBox.Show(this, RS.ErrorPathRelative, WizardForm.FormHeader);
                return false;
            }
            // Only the root has to exist, so C:\missing\folder passes when C:\ exists.
            if (!Directory.Exists(Path.GetPathRoot(path)))
            {
                MessageBox.Show(this, string.Format(RS.CanNotFindPath, Path.GetPathRoot(path)), WizardForm.FormHeader);
                return false;
            }
            // The question is asked only when sample data is wanted and the folder already has
            // entries. Any answer other than Yes returns false, so sample files never go into a
            // non-empty folder without consent.
            if (ckBoxSampleData.Checked && Directory.Exists(path) && Directory.EnumerateFileSystemEntries(path).Any() &&
                MessageBox.Show(this, string.Format(RS.WarningFileStorageLocationNotEmpty, path), WizardForm.FormHeader, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return false;
            }
            pParams.Storage = (StorageType)rbStorages.First(rb => rb.Checked).Tag;
            pParams.RepositoryPath = path;
            pParams.PopulateWithSampleData = ckBoxSampleData.Checked;
            return true;
        }
    }
}
