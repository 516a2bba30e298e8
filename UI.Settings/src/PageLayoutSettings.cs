/*
 * Stores the page layout as application settings: paper name, orientation, page width and height,
 * template name and figure size, each kept through the base class's Get and Set. Page dimensions
 * come from the default printer. GetPageSizes lists that printer's named paper sizes.
 * GetSizeForPageSettings turns a name and orientation into a width and height and falls back to
 * Letter. After deserialization the stored schema number is replaced with the code's schema.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.Serialization;
using UI.Interfaces;
using UI.Interfaces.UI;
using UI.Settings.Base;

namespace UI.Settings
{

    [Setting(SettingType.Application)]
    public class PageLayoutSettings : OverwriteSettingsProfile<PageLayoutSettings>
    {
        public const PaperKind DefaultPageName = PaperKind.Letter;

        /// <summary>
        /// New instances default to Letter in landscape and take the page size from the printer's
        /// Letter entry, oriented so that width is the longer side.
        /// </summary>
        public PageLayoutSettings()
        {
            PageName = PaperKind.Letter.ToString();
            PageOrientation = PageOrientation.Landscape;
            Size pageSettings = GetSizeForPageSettings(PageOrientation, PageName);
            PageWidth = pageSettings.Width;
            PageHeight = pageSettings.Height;
            FigureWidth = 480.0;
            FigureHeight = 288.0;
        }
        
        public String PageName
        {
            get { return Get<String>(); }
            set { Set(value); }
        }

        public PageOrientation PageOrientation
        {
            get { return Get<PageOrientation>(); }
            set { Set(value); }
        }

        public double PageWidth
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public double PageHeight
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public String TemplateName
        {
            get { return Get<String>(); }
            set { Set(value); }
        }

        public double FigureWidth
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public double FigureHeight
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        #region Save Versioning
        private const int _codeSchema = 0;

        public override UInt64 FileSchema { get; protected set; }
        protected override UInt64 CodeSchema => _codeSchema;

        /// <summary>
        /// Files with a schema below 1, including ones that never stored it, go through
        /// LoadDefaults. FileSchema is then set to CodeSchema, so a later save writes the code's
        /// value.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (this.FileSchema < 1)
                this.LoadDefaults();

            FileSchema = CodeSchema;
        }

        private void LoadDefaults()
        {

        }
        #endregion

        /// <summary>
        /// Builds a fresh PrintDocument on each call and uses the default printer's name. It
        /// returns an empty list when the printer settings are invalid. It skips sizes already in
        /// the list and sizes without a name, then sorts the rest by PaperName.
        /// </summary>
        public List<PaperSize> GetPageSizes()
        {
            var doc = new PrintDocument();
            List<PaperSize> ps = new List<PaperSize>();


            //get an available printer
            var printer = doc.PrinterSettings.DefaultPageSettings.PrinterSettings.PrinterName;

            doc.PrinterSettings.PrinterName = printer;
            // With no printer there are no paper sizes to list (Mono throws for them).
            if (!doc.PrinterSettings.IsValid)
                return ps;
            foreach (PaperSize paperSize in doc.PrinterSettings.PaperSizes)
            {
                if (!ps.Contains(paperSize) && !String.IsNullOrEmpty(paperSize.PaperName))
                    ps.Add(paperSize);
            }

            ps = ps.OrderBy(p => p.PaperName).ToList();
            return ps;
        }


        /// <summary>
        /// A blank name, or one the printer does not list, is replaced by the name of the printer's
        /// Letter size. If there is none, the current PageWidth and PageHeight are oriented and
        /// returned. For example, "Foo" becomes Letter's name, and Letter at 850 by 1100 in
        /// Landscape gives 1100 by 850.
        /// </summary>
        public Size GetSizeForPageSettings(PageOrientation orientation, String sizeName)
        {
            var sizes = GetPageSizes();
            if (string.IsNullOrWhiteSpace(sizeName) || sizes.All(p => p.PaperName != sizeName))
                sizeName = sizes.FirstOrDefault(p => p.Kind == PaperKind.Letter)?.PaperName;

            if (sizeName == null)
                return GetSizeWithCorrectOrientation(new Size(PageWidth, PageHeight), orientation);
            else
            {
                
                var paperSize = sizes.FirstOrDefault(p => p.PaperName == sizeName);
                // An empty Size is returned when no listed paper has the resolved name.
                if (paperSize == null)
                {
                    return new Size();
                }
                else
                {
                    return GetSizeWithCorrectOrientation(new Size(paperSize.Width, paperSize.Height), orientation);
                }
                
            }
        }
        /// <summary>
        /// Landscape puts the longer side in width, while Portrait and any other value put it in
        /// height; 850 by 1100 gives 1100 by 850 for Landscape and 850 by 1100 for Portrait.
        /// </summary>
        public static Size GetSizeWithCorrectOrientation(Size size, PageOrientation orientation)
        {
            List<double> numbers = new List<double> { size.Height, size.Width };
            switch (orientation)
            {
                case PageOrientation.Landscape:
                    return new Size(numbers.Max(), numbers.Min());


                case PageOrientation.Portrait:
                    return new Size(numbers.Min(), numbers.Max());
                default:
                    return new Size(numbers.Min(), numbers.Max());
            }
        }

    }


}
