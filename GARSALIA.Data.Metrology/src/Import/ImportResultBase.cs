/*
 * Base for one parsed line's result. Name is filled from the Name column, and subclasses build
 * their own preview of the data.
 */
using GARSALIA.Core;
using System.Collections.Generic;

namespace GARSALIA.Data.Metrology.Import
{
    public abstract class ImportResultBase
    {
        public abstract object GeneratePreviewForData(List<ImportField> fieldsToPreview, UnitsProfile fileUnits, UnitsProfile displayUnits);

        protected ImportResultBase()
        {
        }

        public string Name { get; set; }
    }
}
