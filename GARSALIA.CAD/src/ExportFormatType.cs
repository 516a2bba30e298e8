/*
 * Holds one export format's display name, default extension and file dialog filter text, all given
 * to the constructor.
 */
namespace GARSALIA.CAD
{
    public class ExportFormatType
    {
        public ExportFormatType(string descriptiveName, string defaultExtension, string fileDialogFilterString)
        {
            DescriptiveName = descriptiveName;
            DefaultExtension = defaultExtension;
            FileDialogFilterString = fileDialogFilterString;
        }

        public string DescriptiveName { get; set; }

        /// <summary>
        /// The extension and the filter can be set only inside the class, while the display name
        /// stays publicly settable.
        /// </summary>
        public string DefaultExtension { get; private set; }

        public string FileDialogFilterString { get; private set; }
    }
}
