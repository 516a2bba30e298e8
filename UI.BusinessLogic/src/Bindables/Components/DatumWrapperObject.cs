/*
 * Wraps a GeometryConstruction as a datum option for the combo boxes. A wrapper is labelled by its
 * datum label and construction name, or by the none text when it has no construction.
 * NoneDatumWrapperObject is that empty entry, and MultiDatumWrapperObject shows the
 * multiple-values watermark instead. DatumWrapperFactory wraps only constructions whose settings
 * carry a non-empty datum label.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Localization;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Bindables.Components
{
    public class DatumWrapperObject : RefreshableVmBase
    {
        public DatumWrapperObject(GeometryConstruction geometryConstruction)
        {
            GeometryConstruction = geometryConstruction;
        }

        public GeometryConstruction GeometryConstruction { get; }

        /// <summary>
        /// Example: datum label A on a construction named Plane1 gives "A (Plane1)"; a null
        /// construction or a different settings type gives the none text.
        /// </summary>
        public virtual string Label => GeometryConstruction?.TypedBehavior.Settings is GeometryConstructionBehaviorSettings ? ((GeometryConstructionBehaviorSettings)GeometryConstruction.TypedBehavior.Settings).DatumLabel + " (" + GeometryConstruction.Name + ")" : Strings._none_;
        public virtual string GDTLabel => ((GeometryConstructionBehaviorSettings)GeometryConstruction.TypedBehavior.Settings).DatumLabel;
        public static DatumWrapperObject DatumWrapperFactory(GeometryConstruction geometryConstruction
            , IEnumerable<DatumWrapperObject> wrappedDatums)
        {

            // Returns null for settings of another type or an empty label, and callers skip null
            // results.
            if (!string.IsNullOrEmpty((geometryConstruction.TypedBehavior.Settings as GeometryConstructionBehaviorSettings)?.DatumLabel))
                return new DatumWrapperObject(geometryConstruction);

            return null;
        }

        /// <summary>
        /// Lets any display that falls back to ToString show the same text as Label.
        /// </summary>
        public override string ToString()
        {
            return Label;
        }

    }

    public class NoneDatumWrapperObject : DatumWrapperObject
    {
        public NoneDatumWrapperObject() : base(null)
        {
        }
    }

    /// <summary>
    /// Placeholder that the datum combos show when the checks yield no single datum; both labels
    /// return the watermark without touching the null construction.
    /// </summary>
    public class MultiDatumWrapperObject : DatumWrapperObject
    {
        public MultiDatumWrapperObject() : base(null)
        {
        }

        public override string Label => DisplayProperty.MultipleWatermark;
        public override string GDTLabel => DisplayProperty.MultipleWatermark;
    }
}
