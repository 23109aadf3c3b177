// The dialog's example: shows the Active Directory picker dialog (006's AlreLix) on the picker
// stand-in, picks the named objects as its user, and prints the objects the dialog returns.
using System;
using System.Linq;
using System.Windows.Forms;
using AlreLix.Windows.Forms.ActiveDirectory;

namespace ObjectPicker
{
    static class Example
    {
        // Usage: ObjectPicker.exe [--multi] [name ...]   (no name: the user cancels)
        [STAThread]
        static int Main(string[] args)
        {
            bool multi = args.Contains("--multi");
            string[] names = args.Where(a => a != "--multi").ToArray();
            DsObjectPicker.Register();
            DsObjectPicker.User = form =>
            {
                Console.WriteLine("picker offers " + form.Objects.Items.Count + " objects; multi-select: " + DsObjectPicker.MultiSelect);
                form.Pick(names);
                (names.Length > 0 ? (Button)form.AcceptButton : (Button)form.CancelButton).PerformClick();
            };
            DirectoryObjectPickerDialog dialog = new DirectoryObjectPickerDialog
            {
                MultiSelect = multi,
                AllowedObjectTypes = ObjectTypes.Users | ObjectTypes.Groups,
                DefaultObjectTypes = ObjectTypes.Users | ObjectTypes.Groups,
                AllowedLocations = Locations.LocalComputer | Locations.JoinedDomain,
                DefaultLocations = Locations.LocalComputer,
            };
            Console.WriteLine("dialog: " + dialog.ShowDialog());
            foreach (DirectoryObject chosen in dialog.SelectedObjects)
                Console.WriteLine("name: " + chosen.Name + ", path: " + chosen.Path + ", class: " + chosen.SchemaClassName + ", UPN: " + chosen.Upn);
            Console.WriteLine("SelectedObjects: " + dialog.SelectedObjects.Length + ", SelectedObject: " + (dialog.SelectedObject?.Name ?? "null"));
            return 0;
        }
    }
}
