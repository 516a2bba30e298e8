/*
 * Captures a drawing view model with its annotation children and round-trips it through binary
 * serialization to files. Saving goes either through a save dialog or to one of two fixed default
 * files in a per-user templates folder, which is created first if needed. Loading comes from an
 * open dialog, a given path, or LoadDefaultDocument, which prefers the user's saved default and
 * falls back to an embedded resource. Each loader returns null rather than throwing when no file
 * or resource is found. The default loader also sets the name, the Default flag and the drawing
 * type on what it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Injection;
using UI.Injection.Services.Interfaces;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Helpers
{
    [Serializable]
    public class LayoutTemplateSerializer
    {
        public DrawingToyViewModel DrawingVm;
        public List<DrawingAnnotationToyViewModel> DrawingItems;

        /// <summary>
        /// Rebuilt on every access under the roaming application-data folder; both default file
        /// names and the dialogs' starting folder are derived from it.
        /// </summary>
        public static string SaveFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "ZenmeRen", "Inspire", "Templates");

        /// <summary>
        /// The escaped literal places two backslash characters between the folder and the file
        /// name.
        /// </summary>
        public static string DefaultTitlePageFileName => SaveFolder + "\\\\DefaultTitle.int";
        public static string DefaultPageTemplateFileName => SaveFolder + "\\\\DefaultPageTemplate.inp";

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("LayoutTemplateSerializer");

        public string Name { get; set; } = null!;

        public LayoutTemplateSerializer() { }
        /// <summary>
        /// Walks the toy's Cubby children, maps each one to its view model through the facade and
        /// keeps only annotation view models; a missing toy or child list leaves DrawingItems
        /// empty.
        /// </summary>
        public LayoutTemplateSerializer(DrawingToyViewModel dvm)
        {
            DrawingVm = dvm;
            DrawingItems = new List<DrawingAnnotationToyViewModel>();
            var kids = dvm.Toy?.Children?.OfType<Cubby>().Select( c => DrawingVm.Facade.ViewModelForToy(c.GetToy()) ).ToList();
            if (kids != null)
                foreach (var ob in kids)
                    if (ob is DrawingAnnotationToyViewModel adv)
                        DrawingItems.Add(adv);
        }

        /// <summary>
        /// Saves only when the dialog returns true; false or null from a cancelled dialog writes
        /// nothing. The toy's name is offered as the file name.
        /// </summary>
        public static void SaveTemplateDialog(LayoutTemplateSerializer template, string fileType)
        {
            if (!Directory.Exists(SaveFolder))
                Directory.CreateDirectory(SaveFolder);

            var saveDlg = IoC.GetInstance<ISaveFileService>();
            saveDlg.Filter = fileType;
            saveDlg.FileName = template.DrawingVm.Toy.Name;
            saveDlg.InitialDirectory = SaveFolder;

            if (saveDlg.ShowDialog() == true)
                SaveTemplate(template, saveDlg.FileName);
        }

        public static void SaveAsDefaultTitlePage(LayoutTemplateSerializer template)
        {
            if (!Directory.Exists(SaveFolder))
                Directory.CreateDirectory(SaveFolder);

            SaveTemplate(template, DefaultTitlePageFileName);
        }

        public static void SaveAsDefaultPageTemplate(LayoutTemplateSerializer template)
        {
            if (!Directory.Exists(SaveFolder))
                Directory.CreateDirectory(SaveFolder);

            SaveTemplate(template, DefaultPageTemplateFileName);
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file, and FileShare.None keeps other readers out
        /// until the stream is disposed after serialization.
        /// </summary>
        private static void SaveTemplate(LayoutTemplateSerializer template, string fileName)
        {
            using ( Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                new BinarySerializer().Serialize(stream, template);
        }


        public static LayoutTemplateSerializer LoadTemplateUsingDialog(IFacade facade,
            string fileType = "", string defaultExt = "*.*", IGarsaliaWindow win = null)
        {
            LayoutTemplateSerializer template = null;
            // An empty filter is replaced by one with four entries: drawings, title pages, page
            // templates and all files.
            if (fileType == "")
            {
                fileType = Strings.Drawings + " (*.ind)|*.ind|" +
                           Strings.Title_Page + " (*.int)|*.int|" + Strings.Page_Template +
                           " (*.inp)|*.inp|" + Strings.All_Files + " (*.*)|*.*";
            }


            var openDlg = IoC.Current.Container.GetInstance<IOpenFileService>();
            openDlg.Filter = fileType;
            openDlg.DefaultExt = defaultExt;
            openDlg.InitialDirectory = SaveFolder;
            openDlg.RestoreDirectory = true;
            openDlg.ParentWindow = win;

            if (openDlg.ShowDialog() == true)
            {
                // If LoadTemplate returns null because the file is missing, Name is left unset and
                // null is returned.
                template = LoadTemplate(openDlg.FileName, facade);
                if (template != null)
                    template.Name = openDlg.SafeFileName; // friendly (doesn't work on loading toys from project file though)
            }

            return template;
        }

        public static LayoutTemplateSerializer LoadDefaultDocument(IFacade facade, DrawingType dwgType,
            bool systemOnly = false)
        {
            LayoutTemplateSerializer template = null;

            string saveFileName;
            string resFileName;
            string name;
            // Only TitlePage and PageTemplate have defaults; any other drawing type throws
            // InvalidOperationException.
            switch (dwgType)
            {
                case DrawingType.TitlePage:
                    saveFileName = DefaultTitlePageFileName;
                    resFileName = "Resources/DefaultTitle.int";
                    name = Strings.Default_Title_Page;
                    break;
                case DrawingType.PageTemplate:
                    saveFileName = DefaultPageTemplateFileName;
                    resFileName = "Resources/DefaultPageTemplate.inp";
                    name = Strings.Default_Page_Template;
                    break;
                default:
                    throw new InvalidOperationException();
            }

            // systemOnly skips the user's file. A user file that fails to deserialize is logged
            // and treated as absent, so the resource default is tried next.
            if (!systemOnly && File.Exists(saveFileName))
            {
                try
                {
                    template = LoadTemplate(saveFileName, facade);
                }
                catch
                {
                    logger.Error("Failed to load user " + dwgType + " default...loading application default instead.");
                }
            }
            if (template == null)
            {
                // system default.
                var resStream = IoC.GetInstance<IResourceFinder>()
                    .GetResourceStream(new Uri(resFileName, UriKind.Relative));
                // A missing resource leaves template null, and the method returns null.
                if (resStream != null)
                {
                    var binReader = new BinaryReader(resStream);
                    template = LoadFromStream(facade, binReader.BaseStream);
                }
            }

            // These markers are applied to both user and resource defaults and overwrite whatever
            // was deserialized.
            if (template != null)
            {
                template.Name = name;
                template.DrawingVm.Default = true;// so we know what type of deleted backup this is
                template.DrawingVm.DrawingType = dwgType;
            }

            return template;
        }




        /// <summary>
        /// A missing file yields null, but deserialization errors propagate to the caller.
        /// </summary>
        public static LayoutTemplateSerializer LoadTemplate(string fileName, IFacade facade)
        {
            LayoutTemplateSerializer template = null;

            if (File.Exists(fileName))
            {
                using ( Stream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    template = LoadFromStream(facade, fs);
            }

            return template;
        }

        private static LayoutTemplateSerializer LoadFromStream(IFacade facade, Stream stream)
        {
            // The deserialization runs inside a TimeObserver scope labelled for drawing templates.
            using (new TimeObserver( "Deserialize drawing template"))
                return new BinarySerializerFacade().Deserialize<LayoutTemplateSerializer>(stream);
        }
    }
}
