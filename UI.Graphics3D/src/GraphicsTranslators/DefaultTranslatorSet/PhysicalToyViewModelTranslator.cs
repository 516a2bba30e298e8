/*
 * Shared base for translators that draw physical toys. It clears graphics for invalid toys, sets
 * CAD overlay display flags, keeps an optional direction arrow and rebuilds dimension graphics.
 * OnUpdateObjectRequest only maintains the arrow, which is stored in the entity set under a fixed
 * ID. UpdateDimensions is a separate protected step that OnUpdateObjectRequest does not call. It
 * removes the previous dimension entities, asks CreateGraphicsForDimension for new lines, arcs and
 * labels for each characteristic, and then colours and layers them all in a second pass.
 */
namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using GARSALIA.Core;
    using static GARSALIA.Core.UnitOfLength;
    using GARSALIA.Data.Building;
    using GARSALIA.Data.Cad;
    using GARSALIA.Data.Metrology;
    using GARSALIA.Geometry;
    using GARSALIA.Graphics;
    using GARSALIA.GraphicsPanes;
    using UI.BusinessLogic.DisplayProperties;
    using UI.BusinessLogic.ViewModels.Toys;
    using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
    using UI.BusinessLogic.ViewModels.UI;
    using UI.Injection;
    using UI.Interfaces.Data;
    using UI.Interfaces.UI;
    using UI.Settings;
    using UI.Settings.Base;

    internal abstract class PhysicalToyViewModelTranslator : ToyViewModelTranslator
    {
        /// <summary>
        /// Keys under which this class stores its arrow entity and its list of dimension entities
        /// in a toy's GraphicsEntitySet.
        /// </summary>
        private enum EntityID
        {
            DirectionalArrow = 998,

            DimensionGraphics = 999
        }

        /// <summary>
        /// Returns true for a valid toy and leaves its graphics alone. For an invalid toy it takes
        /// every entity off the display, empties the set and returns false, so the caller can stop
        /// drawing.
        /// </summary>
        protected static bool CheckPhysicalToyAndClearGfxIfNotValid(
            PhysicalToy physicalToy,
            GraphicsEntitySet gfxSet
        )
        {
            if (physicalToy.Valid)
            {
                return true;
            }

            // Entities are taken off the display while they can still be enumerated, before the
            // set is emptied.
            foreach (var ent in gfxSet.GetAllEntities())
            {
                ent.Remove();
            }

            gfxSet.Clear();
            return false;
        }

        protected void GiveEntityNormalPhysicalToySettings(
            PhysicalToy physicalToy,
            IToyViewModel vm,
            IGraphicsEntity gfx
        )
        {
            // Point toys keep whatever overlay and z displacement they already have.
            if (physicalToy is PointToy)
            {
                return;
            }

            // Toys extracted from CAD draw as overlays with a -100 z displacement; all others are
            // not overlays and get 0.
            gfx.Overlay = physicalToy.WasExtractedFromCad;
            gfx.ZDisplacement = gfx.Overlay ? -100 : 0;
        }

        public override void OnUpdateObjectRequest(
            object obj,
            int updateLevel,
            IGraphicsProvider gPro,
            GraphicsEntitySet gfxSet
        )
        {
            // The casts expect a toy view model wrapping a PhysicalToy; any other type throws
            // InvalidCastException.
            var vm = (IToyViewModel)obj;
            var physicalToy = (PhysicalToy)vm.GetToy();

            // add direction
            if (vm is IDirectionalToyViewModel directionVm)
            {
                var dirArrow = (IGraphicsLine)gfxSet.GetEntity((int)EntityID.DirectionalArrow);
                // The arrow is drawn when the view model asks for it or the pane draws normals
                // globally. Otherwise an existing arrow is taken down.
                if (directionVm.DrawDirection || PaneVm.GraphicSettings.DrawNormals)
                {
                    if (dirArrow == null)
                    {
                        // Created once and cached under the arrow ID, so later updates only
                        // reframe and resize it.
                        dirArrow = gPro.AddLine();
                        gfxSet.SetEntity((int)EntityID.DirectionalArrow, dirArrow);
                        dirArrow.DrawArrowAtEnd = true;
                    }

                    var geom = physicalToy.GetGeometry();

                    // The arrow takes the toy geometry's transform as its frame, so the toy's
                    // placement decides where the arrow starts and points.
                    dirArrow.Frame = geom.Transform;
                    // Generic settings go first and physical ones second, so the overlay and z
                    // displacement from the physical step replace any that the generic step set.
                    this.GiveEntityNormalToySettings(physicalToy, vm, dirArrow);
                    this.GiveEntityNormalPhysicalToySettings(physicalToy, vm, dirArrow);
                    // scale the arrow
                    if (physicalToy is IRay ray)
                    {
                        // A ray with no length gives a 2.0 arrow.
                        dirArrow.Length = ray.GetRay().Length ?? 2.0;
                    }
                    else if (physicalToy is IRadius radiusToy)
                    {
                        dirArrow.Length = radiusToy.Radius; // arrow head is 20%
                    }
                    else
                    {
                        // Other toys get a fifth of the geometry size: size 30 gives 6, and with
                        // no size 10 / 5 gives 2.
                        dirArrow.Length = (geom.GetSize() ?? 10.0) / 5.0;
                    }

                    dirArrow.Update();
                }
                else if (dirArrow != null)
                {
                    // Clearing the slot as well as removing the entity means the next update that
                    // wants an arrow goes through the creation branch again.
                    dirArrow.Remove();
                    gfxSet.SetEntity((int)EntityID.DirectionalArrow, null); // not sure if this is needed
                }
            }
        }

        /// <summary>
        /// Rebuilds all dimension graphics from scratch on each call. Old entities go first; then,
        /// if the toy shows dimensions and has any, new ones are created and styled. With showLabel
        /// false, only the lines and arcs are drawn.
        /// </summary>
        protected void UpdateDimensions(
            IPhysicalToyViewModel physicalToyVm,
            PhysicalToy physicalToy,
            IGraphicsProvider gPro,
            GraphicsEntitySet gfxSet,
            bool showLabel = true
        )
        {
            // Old entities are removed before the ShowDimensions check, so switching dimensions
            // off clears them. The list itself stays registered and is refilled below.
            List<IGraphicsEntity> measEnts = gfxSet.GetEntityList((int)EntityID.DimensionGraphics);
            if (measEnts != null)
            {
                foreach (var ie in measEnts)
                {
                    ie.Remove();
                }

                measEnts.Clear();
            }

            if (!physicalToy.ShowDimensions)
            {
                return;
            }

            var dimchars = physicalToy.GetDimensions();
            if (dimchars == null || !dimchars.Any())
            {
                return;
            }

            // Fetched only when no list existed yet; otherwise the list emptied above is reused.
            if (measEnts == null)
            {
                measEnts = gfxSet.GetOrAddEntityList((int)EntityID.DimensionGraphics);
            }

            foreach (var dimChar in dimchars)
            {
                // Stops as soon as the translator set goes inactive. Entities created so far stay
                // in the list without the styling pass below.
                if (!this.TranslatorSet.Active)
                { // regen likely occurring
                    return;
                }

                var dimEnts = CreateGraphicsForDimension(
                    physicalToyVm,
                    dimChar,
                    gPro,
                    showLabel
                );
                if (dimEnts != null && dimEnts.Any())
                {
                    measEnts.AddRange(dimEnts);
                }
            }

            // Visibility is worked out once and applied to every dimension entity.
            bool visible = ShowAsVisible(physicalToyVm);

            foreach (var ie in measEnts)
            {
                if (!this.TranslatorSet.Active)
                { // regen likely occurring
                    return;
                }

                ie.DisplayColor = physicalToy.ObjectColor;
                if (physicalToyVm.UsingSpecialColor)
                {
                    // Special colouring keeps the toy colour's alpha but takes the RGB from the
                    // default colour for this toy type.
                    ie.DisplayColor = Color.FromArgb(
                        ie.DisplayColor.A,
                        ApplicationSettings
                            .Instance.DefaultColors.GetInitialColorForToyType(
                                physicalToy.GetType()
                            )
                    );
                }

                ie.Visible = visible;
                // Hidden entities are pushed with Update and skip the rest of the styling.
                if (!visible)
                {
                    ie.Update();
                    continue;
                }

                // Runs before the overrides below, so any colour or depth settings it applies are
                // replaced by them for these entities.
                this.UpdateGraphicsOnGivenEntity(physicalToy, physicalToyVm, ie);

                // callout settings
                if (ie is IGraphicsText tt)
                {
                    // Labels get a filled background in the dimension colour and black or white
                    // text, whichever contrasts more. The background is then made fully opaque
                    // with alpha 255.
                    tt.Background = true;
                    tt.BackgroundColor = ie.DisplayColor;
                    ie.DisplayColor = ColorExtensionMethods.GetBlackOrWhiteWithMostContrast(
                        tt.BackgroundColor
                    );
                    tt.BackgroundColor = Color.FromArgb(
                        255,
                        tt.BackgroundColor.R,
                        tt.BackgroundColor.G,
                        tt.BackgroundColor.B
                    );
                    // Text gets a zero-width always-on-top depth range, whereas lines and arcs get
                    // 0 to 0.1.
                    tt.AlwaysOnTopDepthRangeNear = 0.0;
                    tt.AlwaysOnTopDepthRangeFar = 0.0;
                }
                else
                {
                    ie.AlwaysOnTopDepthRangeNear = 0.0;
                    ie.AlwaysOnTopDepthRangeFar = 0.1;
                }

                ie.AlwaysOnTop = true;
                ie.Update();
            }
        }

        /// <summary>
        /// Builds the entities for one characteristic according to its subtype: a line with arrows
        /// at both ends and an optional length label, a plain leader line, or an arrowed arc with
        /// an optional angle label. The length and angle cases need an IPhysicalToyViewModel.
        /// Without one, or for any other subtype, the result is an empty list.
        /// </summary>
        private static List<IGraphicsEntity> CreateGraphicsForDimension(
            IToyViewModel vm,
            DimensionableCharacteristic dimChar,
            IGraphicsProvider gPro,
            bool showLabel
        )
        {
            List<IGraphicsEntity> dimEnts = new List<IGraphicsEntity>();
            var converter = vm.Facade.Building.Converter;
            // Used as the font name for both length and angle labels.
            const string dimEditorStandard = "Y14.5M-2009";
            var physicalVm = vm as IPhysicalToyViewModel;

            if (dimChar is DimensionableCharacteristicLength && physicalVm != null)
            {
                DimensionableCharacteristicLength dimCharCast =
                    dimChar as DimensionableCharacteristicLength;
                NVector ptA = dimCharCast.ptA;
                NVector delta = dimCharCast.ptB - ptA;
                double length = delta.Length();
                NUnitVector direction = delta.ToUnitVector();
                var dimEntLine = gPro.AddLine();
                // The line starts at ptA and runs the full distance toward ptB, with arrows at
                // both ends.
                dimEntLine.Frame.SetOriginAndZAxis(ptA, direction);
                dimEntLine.Length = length;
                dimEntLine.DrawArrowAtEnd = true;
                dimEntLine.DrawArrowAtStart = true;
                dimEnts.Add(dimEntLine);

                if (showLabel)
                {
                    var dimEntLabel = gPro.AddText();
                    dimEntLabel.SizeUnits = TextSizeUnits.World;
                    // The label manager's offset for this dimension ID is a fraction of the line.
                    // For example, an offset of 0.5 on a line of length 40 places the label 20
                    // units from ptA, at the midpoint.
                    double offsetPercent = physicalVm.LabelManager.GetOffsetForIdx((int)dimChar.ID);
                    NVector offDis = direction * offsetPercent * length;
                    dimEntLabel.Frame.SetTranslation(ptA + offDis);
                    dimEntLabel.Text = converter.ToDisplay(length).DisplayValue;
                    dimEntLabel.Size = physicalVm.DimensionLabelSize;
                    dimEntLabel.Alignment = TextAlignmentType.Center;
                    dimEntLabel.Font = dimEditorStandard;
                    // The label can be dragged and carries the view model and dimension ID, which
                    // tie it back to the dimension it shows.
                    dimEntLabel.Draggable = true;
                    dimEntLabel.UserData = vm;
                    dimEntLabel.UserIndex = (int)dimChar.ID;
                    dimEnts.Add(dimEntLabel);
                }

                return dimEnts;
            }

            // Leader lines need no view model: a single plain line from ptA to ptB, with no arrows
            // or label.
            if (dimChar is DimensionableCharacteristicLeaderLine)
            {
                DimensionableCharacteristicLeaderLine dimCharCast =
                    dimChar as DimensionableCharacteristicLeaderLine;
                NVector delta = dimCharCast.ptB - dimCharCast.ptA;
                double length = delta.Length();
                NUnitVector direction = delta.ToUnitVector();
                var dimEntLine = gPro.AddLine();
                dimEntLine.Frame.SetOriginAndZAxis(dimCharCast.ptA, direction);
                dimEntLine.Length = length;
                dimEnts.Add(dimEntLine);

                return dimEnts;
            }

            if (dimChar is DimensionableCharacteristicAngle && physicalVm != null)
            {
                DimensionableCharacteristicAngle dimCharCast =
                    dimChar as DimensionableCharacteristicAngle;
                // Span of the arc in degrees; for example, start 30 and end 90 gives 60.
                double angleDegrees = dimCharCast.EndAngle - dimCharCast.StartAngle;
                var dimEntArc = gPro.AddArc();
                dimEntArc.Frame = new NTransform(dimCharCast.Frame);
                dimEntArc.Radius = dimCharCast.Radius;
                dimEntArc.AngleStart = dimCharCast.StartAngle;
                dimEntArc.AngleEnd = dimCharCast.EndAngle;
                dimEntArc.DrawArrows = true;
                dimEnts.Add(dimEntArc);

                if (showLabel)
                {
                    // The label sits on the arc radius at the span times the offset, for example
                    // 60 × 0.5 = 30. It is built as a cylindrical point in the characteristic's
                    // frame, which then maps it to world.
                    double offsetPercent = physicalVm.LabelManager.GetOffsetForIdx((int)dimChar.ID);
                    double angleDegreesToDisp = angleDegrees * offsetPercent;
                    NVector offDis =
                        dimCharCast.Frame
                        * new NVectorCylindric(
                            dimCharCast.Radius,
                            angleDegreesToDisp,
                            0.0
                        ).GetCartesian();
                    var dimEntLabel = gPro.AddText();
                    dimEntLabel.Frame.SetTranslation(offDis);
                    // The converter formats the angle, and a degree sign is appended.
                    dimEntLabel.Text =
                        converter
                            .ToDisplayAngle(angleDegrees)
                            .DisplayValue + "°";
                    dimEntLabel.SizeUnits = TextSizeUnits.World;
                    dimEntLabel.Size = physicalVm.DimensionLabelSize;
                    dimEntLabel.Alignment = TextAlignmentType.Center;
                    dimEntLabel.Font = dimEditorStandard;
                    dimEntLabel.Draggable = true;
                    dimEntLabel.UserData = vm;
                    dimEntLabel.UserIndex = (int)dimChar.ID;
                    dimEnts.Add(dimEntLabel);
                }
            }

            // Reached by the angle case and by characteristics that match no case; the latter get
            // an empty list.
            return dimEnts;
        }
    }
}
