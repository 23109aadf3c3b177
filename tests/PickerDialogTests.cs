/*
 * Checks what the picker dialog hands to the object picker stub for given locations, object types,
 * multi-select and advanced view. Cancelled runs the dialog with a simulated user who presses
 * Cancel. Each test then reads the multi-select flag and scopes the stub recorded during that
 * call, so each ShowDialog must come before the reads it feeds.
 */
using System.Linq;
using System.Windows.Forms;
using AlreLix.Windows.Forms.ActiveDirectory;
using ObjectPicker;
using Xunit;

namespace Backend.Tests
{
    /// <summary>006's Active Directory picker dialog on the object picker stand-in (stubs/ObjectPicker).</summary>
    public class PickerDialogTests
    {
        /// <summary>
        /// Group bits expected in every uplevel filter, shared by both expected values below.
        /// </summary>
        private const uint AllGroups = 0x10 | 0x20 | 0x40 | 0x80 | 0x100 | 0x200;

        /// <summary>
        /// Registers the stub and makes its simulated user press the form's cancel button, then
        /// shows the dialog on the UI thread. A cancelled dialog must return Cancel with nothing
        /// selected. The stub's recorded values are left for the caller.
        /// </summary>
        private static DirectoryObjectPickerDialog Cancelled(DirectoryObjectPickerDialog dialog)
        {
            DsObjectPicker.Register();
            DsObjectPicker.User = form => ((Button)form.CancelButton).PerformClick();
            DialogResult result = DialogResult.None;
            Projects.OnUiThread(() => result = dialog.ShowDialog());
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Empty(dialog.SelectedObjects);
            Assert.Null(dialog.SelectedObject);
            return dialog;
        }

        [Fact]
        public void TheDialogHandsThePickerScopesAndFiltersForItsLocationsAndObjectTypes()
        {
            Cancelled(new DirectoryObjectPickerDialog
            {
                AllowedLocations = Locations.LocalComputer | Locations.JoinedDomain | Locations.Workgroup,
                DefaultLocations = Locations.LocalComputer,
                AllowedObjectTypes = ObjectTypes.Users | ObjectTypes.Groups | ObjectTypes.Computers,
                DefaultObjectTypes = ObjectTypes.Users,
                MultiSelect = true,
                ShowAdvancedView = true,
            });

            // The three allowed locations come back as two scopes, written as type and flags in
            // hex. Every scope carries the same uplevel and downlevel filters.
            Assert.True(DsObjectPicker.MultiSelect);
            uint uplevel = 0x2 | AllGroups | 0x800 | 0x1, downlevel = 0x80000001 | 0x80000002 | 0x80000004 | 0x80000008 | 0x80008000;
            Assert.Equal(new[] { "1 41", "86 40" }, DsObjectPicker.Scopes.Select(s => s.Type.ToString("x") + " " + s.Flags.ToString("x")));
            Assert.All(DsObjectPicker.Scopes, s => Assert.Equal(uplevel, s.UplevelFilter));
            Assert.All(DsObjectPicker.Scopes, s => Assert.Equal(downlevel, s.DownlevelFilter));

            // A dialog left at its defaults yields a single scope and no multi-select. Its type,
            // flags and filters are compared as numbers.
            Cancelled(new DirectoryObjectPickerDialog());

            Assert.False(DsObjectPicker.MultiSelect);
            DsObjectPicker.Scope only = DsObjectPicker.Scopes.Single();
            Assert.Equal(0x3FFu, only.Type);
            Assert.Equal(0x40u | 0x80 | 0x100 | 0x200, only.Flags);
            Assert.Equal(0x2u | AllGroups | 0x4 | 0x8 | 0x400 | 0x800, only.UplevelFilter);
            Assert.Equal(0x80000001u | 0x80000002 | 0x80000004 | 0x80000008 | 0x80020000, only.DownlevelFilter);
        }
    }
}
