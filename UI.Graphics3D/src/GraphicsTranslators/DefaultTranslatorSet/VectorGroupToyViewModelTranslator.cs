/*
 * Draws a vector group toy as one arrow per vector and, when labels are on, one text label per
 * arrow. Every update removes all existing entities and rebuilds from scratch, so invalid or
 * hidden toys end with an empty set. Arrows and labels go into two entity lists under separate
 * IDs. Arrow colours come from the view model's colour values, adjusted for the colorization mode.
 * Building stops early if the translator set goes inactive.
 */
namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    using System.Collections.Generic;
    using System.Linq;
    using GARSALIA.Core;
    using static GARSALIA.Core.UnitOfLength;
    using GARSALIA.Data.Building;
    using GARSALIA.Data.Metrology;
    using GARSALIA.Graphics;
    using GARSALIA.GraphicsPanes;
    using GARSALIA.Logging;
    using UI.BusinessLogic.DisplayProperties;
    using UI.BusinessLogic.ViewModels.Toys;
    using UI.Data.Data;
    using UI.Injection;
    using UI.Interfaces.Data;

    [DefaultTranslator]
    internal class VectorGroupToyViewModelTranslator : ToyViewModelTranslator
    {
        private const double MAX_MIN_VECTOR_OFFSET_SCALE = 1.05;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(
            "VectorGroupToyViewModelTranslator"
        );

        /// <summary>
        /// Keys for the entity lists in the set; only Vectors and Labels are filled here.
        /// </summary>
        private enum EntityId
        {
            Vectors,

            Labels,

            Max,

            Min
        }

        public override System.Type GetSupportedType()
        {
            return typeof(VectorGroupToyViewModel);
        }

        protected override bool AvoidDeemphasizingIfNotMeasurementTarget
        {
            get
            {
                return true;
            }
        }

        private class LastUpdateState
        {
            public long ToyRevisionLevel;

            public bool? ShowLabelsFlag;

            public double? LengthDecimalsDisplayed;

            public double? VectorLabelTextSize;

            public GARSALIA.Core.UnitOfLength.UnitType? UOfLength;

            public long? ColorRevisionLevel;

            public VectorGraphicType? VectorGraphicType;

            public double? VectorMagnification;

            public int? VectorLineThickness;

            public double? SpikeRadius;

            public ColorizationMode DesiredColorizationMode;
        }

        /// <summary>
        /// Rebuilds one arrow per vector, scaled by the magnification and coloured by the
        /// colorizer; shown labels give each delta's length beside the arrow tip.
        /// </summary>
        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            var vm = (VectorGroupToyViewModel)obj;
            var toy = vm.Toy;
            // Clearing first means a group with fewer vectors than last time leaves no stale
            // arrows behind.
            ClearAllGraphics(gfxSet);
            if (!toy.Valid || !ShowAsVisible(vm))
            {
                return;
            }

            var vectors = toy.Vectors.ToList();
            // One colour per vector index, adjusted for the desired colorization mode.
            var colors = AdjustColorSettingsBasedOnColorizationMode(vm.GetColors(vm.GetValuesForColor()), DesiredColorizationMode(vm.Facade, toy, vm));
            var arrows = gfxSet.GetOrAddEntityList((int)EntityId.Vectors);
            // Null when labels are off; the loop tests this to skip labels.
            var labels = vm.ShowLabels ? gfxSet.GetOrAddEntityList((int)EntityId.Labels) : null;
            for (int i = 0; i < vectors.Count; i++)
            {
                // If the set goes inactive, the arrows built so far stay and the rest are skipped.
                if (!TranslatorSet.Active)
                {
                    return;
                }
                var vec = vectors[i];
                var arrow = gPro.AddLine();
                // Each arrow starts at the vector's origin and points along its delta.
                arrow.Frame.SetOriginAndZAxis(vec.Origin, new NUnitVector(vec.Delta));
                arrow.Length = GetVecLengthToUseForGraphics(vec, vm.VectorMagnification);
                arrow.DrawArrowAtEnd = true;
                arrow.LineThicknessInPixels = vm.VectorLineThickness;
                // UserIndex ties the arrow to its position in the vector list, the same index that
                // the highlight list uses.
                arrow.UserIndex = i;
                GiveEntityNormalToySettings(toy, vm, arrow);
                // If there are fewer colours than vectors, the remaining arrows keep the colour
                // from the normal toy settings.
                if (i < colors.Count)
                {
                    arrow.DisplayColor = colors[i];
                }
                // An arrow stays highlighted if the normal settings already marked it, and is also
                // highlighted when its index is in the view model's highlight list.
                arrow.Highlighted = arrow.Highlighted || vm.VectorHighlightList.Contains(i);
                arrow.Update();
                arrows.Add(arrow);

                if (labels != null)
                {
                    var label = gPro.AddText();
                    label.Frame.SetTranslation(GetVectorAnnotationPosition(vec, vm.VectorMagnification));
                    // The label shows the real delta length, not the magnified drawing length.
                    label.Text = vm.Facade.Building.Converter.ToDisplay(vec.Delta.Length()).DisplayValue;
                    // Label size is in pixels, and the label follows the arrow's colour and
                    // visibility.
                    label.SizeUnits = TextSizeUnits.Pixels;
                    label.DisplayColor = arrow.DisplayColor;
                    label.Visible = arrow.Visible;
                    label.UserData = vm;
                    label.Update();
                    labels.Add(label);
                }
            }
        }

        /// <summary>
        /// The drawing length is the delta length times the magnification, with a floor of 1e-6. A
        /// delta of 2 at magnification 10 gives 20; a zero delta gives 1e-6.
        /// </summary>
        private static double GetVecLengthToUseForGraphics(
            VectorGroupItem vec,
            double vectorMagnifiation
        )
        {
            double intendedDisplayLen = vec.Delta.Length() * vectorMagnifiation;
            if (intendedDisplayLen < 1e-6)
            {
                intendedDisplayLen = 1e-6;
            }

            return intendedDisplayLen;
        }

        private static void ClearAllGraphics(GraphicsEntitySet gfxSet)
        {
            foreach (var vec in gfxSet.GetAllEntities())
            {
                vec.Remove();
            }

            gfxSet.Clear();
        }

        /// <summary>
        /// Places the label just past the arrow tip: the origin, plus the magnified length along
        /// the delta direction, plus a further 0.05 along it. A delta of length 2 at magnification
        /// 10 puts the label 20.05 units from the origin.
        /// </summary>
        private NVector GetVectorAnnotationPosition(
            VectorGroupItem sourceVector,
            double magnification
        )
        {
            double arrowLen = sourceVector.Delta.Length() * magnification;
            var nudge = new NVector(new NUnitVector(sourceVector.Delta));
            nudge.Scale(0.05);

            return
                sourceVector.Origin
                + new NUnitVector(sourceVector.Delta) * arrowLen
                + nudge;
        }
    }
}
