/*
 * Builds the glyph strings for a GD&T feature control frame from a GDTViewModel and holds them in
 * an object whose properties are set only by the constructor. CreateFeatureControlFrame walks the
 * editor's cells in order: frame start, characteristic symbol, zone, tolerance, material modifier,
 * datums and frame end. It appends GDTStringFormatHelper glyph constants and takes tolerance,
 * modifier and datum text from that helper's GetMainTol, GetMatMod, GetDatums and
 * GetDatumsLowerTier. AddTopBottomBars then adds the bar characters. When the composite wrapper is
 * visible, a lower-tier line is built the same way and kept in BottomString.
 */
using System.Linq;
using System.Text;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables.Components;

namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// simple class to wrap the feature control frame strings and properties
    /// </summary>
    public class FeatureControlFrame
    {
        public FeatureControlFrame(StringBuilder firstLine, StringBuilder secondLine, bool useFeatureControlFrame, string topStart, string topEnd, string plusTol, string minusTol, bool twoTiered, string bottomString)
        {
            // The builders are stored by reference, so appending to the passed StringBuilder later
            // also changes FirstLine or SecondLine.
            FirstLine = firstLine;
            SecondLine = secondLine;
            UseFeatureControlFrame = useFeatureControlFrame;
            TopStart = topStart;
            TopEnd = topEnd;
            PlusTol = plusTol;
            MinusTol = minusTol;
            TwoTiered = twoTiered;
            BottomString = bottomString;
        }

        /// <summary>
        /// The first line of the feature control frame
        /// </summary>
        public StringBuilder FirstLine { get; private set; }

        /// <summary>
        /// The second line of the feature control frame
        /// </summary>
        public StringBuilder SecondLine { get; private set; }

        /// <summary>
        /// True if using a feature control frame
        /// </summary>
        public bool UseFeatureControlFrame { get; private set; }

        /// <summary>
        /// The Top Start value that goes on the left end of the top FCF
        /// </summary>
        public string TopStart { get; private set; }

        /// <summary>
        /// The top end (datums) of the feature control frame
        /// </summary>
        public string TopEnd { get; private set; }

        /// <summary>
        /// The plus part of the plus minus tolerance
        /// </summary>
        public string PlusTol { get; private set; }

        /// <summary>
        /// The minus part of the plus minus tolerance
        /// </summary>
        public string MinusTol { get; private set; }

        /// <summary>
        /// True if we have a two tiered control frame
        /// </summary>
        public bool TwoTiered { get; private set; }

        /// <summary>
        /// The bottom control frame
        /// </summary>
        public string BottomString { get; private set; }

        public override bool Equals(object obj)
        {
            // FirstLine and SecondLine are StringBuilders, and == on them compares references, so
            // two frames match only if they share the same builder instances. The string and bool
            // members compare by value.
            if (obj is FeatureControlFrame other)
                return other.FirstLine == FirstLine &&
                    other.SecondLine == SecondLine &&
                    other.UseFeatureControlFrame == UseFeatureControlFrame &&
                    other.TopStart == TopStart &&
                    other.TopEnd == TopEnd &&
                    other.PlusTol == PlusTol &&
                    other.MinusTol == MinusTol &&
                    other.TwoTiered == TwoTiered &&
                    other.BottomString == BottomString;
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes a subset of the members that Equals compares, leaving out
            // UseFeatureControlFrame. Frames that are equal therefore still produce the same hash.
            return FirstLine.GetHashCode()
                   ^ SecondLine.GetHashCode()
                   ^ TopStart.GetHashCode()
                   ^ TopEnd.GetHashCode()
                   ^ PlusTol.GetHashCode()
                   ^ MinusTol.GetHashCode()
                   ^ TwoTiered.GetHashCode()
                   ^ BottomString.GetHashCode();
        }

        /// <summary>
        /// Creates the feature control frame strings for the given editor wrapper
        /// </summary>
        /// <param name="editor"></param>
        /// <returns></returns>
        public static FeatureControlFrame CreateFeatureControlFrame(GDTViewModel editor)
        {
            StringBuilder geoCharacter = new StringBuilder();
            StringBuilder complexFrameString = new StringBuilder();

            // A null editor yields a null frame rather than an empty one, so callers must check
            // the result.
            if (editor == null)
            {
                return null;
            }

            // isComposite selects the two-tier layout. isVisible decides whether any frame glyphs
            // (start, dividers, end, bars) are drawn at all.
            var isComposite = editor.CheckCompositeGDTWrapper.IsVisible;
            var isVisible = editor.ToleranceAndMaterialModifierGdtWrapper.IsVisible;

            if (isVisible)
            {
                geoCharacter.Append(isComposite ? GDTStringFormatHelper.Frame2StartTop : GDTStringFormatHelper.FrameStart);
            }

            // '\0' means no shared composite symbol was found; the lower tier then falls back to
            // the selected characteristic's label.
            char charCompositeBottom = '\0';

            // First throws InvalidOperationException on an empty CheckToys, so the editor must
            // hold at least one check toy before this is called.
            var firstCheckToy = editor.CheckToys.First();

            if (editor.CheckCompositeGDTWrapper.IsVisible)
            {
                // Compares exact runtime types, not base types. If one toy is a composite true
                // position toy and another is a plain true position toy, the toys count as mixed.
                bool allSameType = editor.CheckToys.All(t => t.GetType() == firstCheckToy.GetType());


                if (allSameType)
                {
                    // For composite toy types this picks distinct upper and lower glyphs, for
                    // example CompositeTruePositionTop and CompositeTruePositionBottom. Other
                    // types return their plain symbol for both tiers.
                    geoCharacter.Append(GDTStringFormatHelper.GetMainSymbolForCheckType(firstCheckToy, true));
                    charCompositeBottom = GDTStringFormatHelper.GetMainSymbolForCheckType(firstCheckToy, false);
                }
                else
                {
                    // With mixed toy types the label is used and charCompositeBottom stays '\0'.
                    geoCharacter.Append(editor.FeatureControl.SelectedGeomCharacteristic.GDTLabel);
                    geoCharacter.Append(GDTStringFormatHelper.HalfSpace);
                }
            }
            else
            {
                geoCharacter.Append(editor.FeatureControl.SelectedGeomCharacteristic.GDTLabel);
            }

            if (isVisible)
            {
                if (isComposite)
                {
                    geoCharacter.Append(GDTStringFormatHelper.Frame2MainSymbolCloseTop);
                    geoCharacter.Append(GDTStringFormatHelper.HalfSpace);
                }
                else
                {
                    // In a single frame the symbol cell is closed with a long bar, then a divider
                    // '|', then a spacer that opens the next cell.
                    geoCharacter.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                    geoCharacter.Append(GDTStringFormatHelper.FrameDivider);
                    geoCharacter.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);
                }
            }
            else
            {
                geoCharacter.Append(GDTStringFormatHelper.HalfSpace);
            }

            // zone type and/or just the zone geom
            if (editor.ToleranceAndMaterialModifierGdtWrapper.ZoneSelector.IsVisible)
            {
                char charZone = editor.ToleranceAndMaterialModifierGdtWrapper.ZoneSelector.CurrentSelection.GDTLabel;

                // A spherical zone is written as 'S' and Ø, each followed by a long bar. Any other
                // zone label, including a space, is written as one glyph plus a bar.
                if (charZone.Equals(GDTStringFormatHelper.SphericalDiameter))
                {
                    geoCharacter.Append('S');
                    geoCharacter.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                    geoCharacter.Append(GDTStringFormatHelper.Diameter);
                    geoCharacter.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                }
                else
                {
                    geoCharacter.Append(charZone);
                    geoCharacter.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                }

                geoCharacter.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);
            }

            // plusTol and minusTol are not appended here. They are only passed out through PlusTol
            // and MinusTol, for example "+0.1" and "-0.05" when a nominal is shown with unequal
            // plus and minus values.
            bool mainTol = GDTStringFormatHelper.GetMainTol(editor, false, out string main, out string plusTol, out string minusTol);

            if (mainTol)
            {
                geoCharacter.Append(main);
            }

            char charMatMod = GDTStringFormatHelper.GetMatMod(editor);
            char charMatModBottom = '\0';
            if (isComposite)
            {
                // If the composite modifier wrapper is hidden, GetMatMod falls back to the
                // upper-tier modifier, so charMatModBottom can equal charMatMod.
                charMatModBottom = GDTStringFormatHelper.GetMatMod(editor, true);
            }

            if (charMatMod != '\0')
            {
                geoCharacter.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);
                geoCharacter.Append(charMatMod);
                geoCharacter.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
            }
            else if (charMatModBottom != '\0')
            {
                geoCharacter.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);
                geoCharacter.Append(GDTStringFormatHelper.ModifierSpace);
                geoCharacter.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
            }

            if (isVisible)
            {
                geoCharacter.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);
            }

            StringBuilder datumBuilder = new StringBuilder();

            // GetDatums returns an empty string for a hidden wrapper or a "none" primary datum, so
            // missing datums add no cell. Otherwise it adds divider, spacer, label, an optional
            // "-" secondary label, an optional modifier and a spacer.
            datumBuilder.Append(GDTStringFormatHelper.GetDatums(editor.DatumPrimary));
            datumBuilder.Append(GDTStringFormatHelper.GetDatums(editor.DatumSecondary));
            datumBuilder.Append(GDTStringFormatHelper.GetDatums(editor.DatumTertiary));

            if (isVisible)
            {
                datumBuilder.Append(GDTStringFormatHelper.FrameEnd);
            }

            // With true, the first character in the set "-,.0-9A-Z" gets a short bar '`' and every
            // later one gets a long bar '~'. For example, "A1" becomes "A`1~". The datum string
            // below passes false and gets only long bars, so "A1" becomes "A~1~". A '*' gets a
            // spacer, a short bar and a half space inserted around it.
            string gmsNextString = isVisible ? 
                GDTStringFormatHelper.AddTopBottomBars(geoCharacter.ToString(), true) : geoCharacter.ToString();

            string datumString = isVisible
                 ? GDTStringFormatHelper.AddTopBottomBars(datumBuilder.ToString(), false)
                 : datumBuilder.ToString();

            // complex 2 level feature control frame below
            string featureControl2ndLevel = "";
            // featureControl2ndLevel stays "" and complexFrameString stays empty when the frame is
            // not composite.
            if (isComposite)
            {
                complexFrameString.Append(GDTStringFormatHelper.Frame2StartBottom);

                if (charCompositeBottom != '\0')
                {
                    complexFrameString.Append(charCompositeBottom);
                }
                else
                {
                    complexFrameString.Append(editor.FeatureControl.SelectedGeomCharacteristic.GDTLabel);
                    complexFrameString.Append(GDTStringFormatHelper.HalfSpace);
                    complexFrameString.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                }

                complexFrameString.Append(GDTStringFormatHelper.Frame2MainSymbolCloseBottom);

                var zoneType = editor.ToleranceAndMaterialModifierGdtWrapper.SelectedZoneType.GDTLabel;
                // Both '\0' and the space returned for planar or unbound zones mean no zone, so no
                // zone cell is added.
                switch (zoneType)
                {
                    case '\0':
                    case ' ':
                        break;

                    default:
                        complexFrameString.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);
                        if (zoneType.Equals(GDTStringFormatHelper.SphericalDiameter))
                        {
                            complexFrameString.Append('S');
                            complexFrameString.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                            complexFrameString.Append(GDTStringFormatHelper.Diameter);
                            complexFrameString.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                        }
                        else
                        {
                            complexFrameString.Append(zoneType);
                            complexFrameString.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                        }
                        break;
                }
                complexFrameString.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);

                // With lowerTier true, GetMainTol returns true and reads only ToleranceLowerTier,
                // so the plus and minus outputs are discarded.
                bool mainTol2Tier = GDTStringFormatHelper.GetMainTol(editor, true, out string lower, out _, out _);

                if (mainTol2Tier)
                {
                    complexFrameString.Append(lower);
                }

                if (charMatModBottom != '\0')
                {
                    complexFrameString.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);
                    complexFrameString.Append(charMatModBottom);
                    complexFrameString.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                }
                else if (charMatMod != '\0')
                {
                    complexFrameString.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);
                    complexFrameString.Append(GDTStringFormatHelper.ModifierSpace);
                    complexFrameString.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                }

                complexFrameString.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);

                // Each lower-tier datum reuses the same primary, secondary or tertiary wrapper as
                // the upper tier. It is included only when the matching Use*Datums flag is set;
                // otherwise the call returns empty.
                complexFrameString.Append(GDTStringFormatHelper.GetDatumsLowerTier(editor, PrescribedChild.CheckCompositeRunoutPrimaryToy));
                complexFrameString.Append(GDTStringFormatHelper.GetDatumsLowerTier(editor, PrescribedChild.CheckCompositeRunoutSecondaryToy));
                complexFrameString.Append(GDTStringFormatHelper.GetDatumsLowerTier(editor, PrescribedChild.CheckCompositeRunoutTertiaryToy));

                // Unlike the upper tier, the lower frame is always closed with FrameEnd, even when
                // isVisible is false.
                complexFrameString.Append(GDTStringFormatHelper.FrameEnd);
                featureControl2ndLevel = GDTStringFormatHelper.AddTopBottomBars(complexFrameString.ToString(),true);
            }

            // TopStart receives the barred symbol-and-tolerance string and TopEnd the barred datum
            // string. FirstLine and SecondLine receive the unbarred builders, and BottomString the
            // barred lower tier.
            FeatureControlFrame result = new FeatureControlFrame(geoCharacter, complexFrameString, isVisible,gmsNextString, datumString, plusTol, minusTol, isComposite, featureControl2ndLevel);

            return result;
        }
    }

}
