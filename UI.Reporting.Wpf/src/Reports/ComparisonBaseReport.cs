/*
 * Builds one WPF details table for a vector group, with one row per vector: its name, origin, end
 * point, delta components and signed magnitude, all converted to display units in the report's
 * frame of reference. An empty group gets a no-data table. A group larger than the MaxRowsPerTable
 * setting is cut to the subset VectorsWorstSubset returns, and the title names that limit. When
 * the group has a view model, its colour map tints the rows and its tolerance can filter them.
 * Every path ends by adding the reporting frame and finalizing the table.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Reporting.Wpf.ViewModels;
using UI.Reporting.Wpf.Views;

namespace UI.Reporting.Wpf.Reports
{
    public class ComparisonBaseReport : TableReport
    {
        protected void AddVectorGroupTable(VectorGroupToy vectorGroupToy, bool onlyShowIfOutOfTolerance = false)
        {
            IList<VectorGroupItem> vectors = vectorGroupToy.Vectors;
            // A null or empty vector list still yields a table holding a single invalid cell, so
            // the report shows the group instead of leaving it out.
            if (vectors == null || vectors.Count == 0)
            {
                Grid table = SetupNewTable(string.Format(Localization.Strings._0__Details, TableTitle()), ColumnFormats.NoData,
                                           ToyVmToReport.IconResource);
                AddRow(ref table, InvalidCell);
                AddReportingFrameToTable(ref table);
                FinalizeAndAddTable(table);
                return;
            }

            Grid gridTable;
            // The limit is inclusive: with a limit of 500, a group of 500 vectors is listed in
            // full and a group of 501 is subsampled.
            if (vectors.Count <= Settings.Base.OverwriteSettingsProfile<Settings.ApplicationSettings>.Instance.MaxRowsPerTable)
            {
                gridTable = SetupNewTable(string.Format(Localization.Strings._0__Details, TableTitle()), ColumnFormats.NameXYZXYZdXdYdZdMag,
                                        ToyVmToReport.IconResource);
            }
            else
            {
                gridTable = SetupNewTable(string.Format(Localization.Strings.Details__subsampled_to__1__items_, TableTitle(), Settings.Base.OverwriteSettingsProfile<Settings.ApplicationSettings>.Instance.MaxRowsPerTable),
                                    ColumnFormats.NameXYZXYZdXdYdZdMag, ToyVmToReport.IconResource);
                vectors = vectorGroupToy.VectorsWorstSubset(Settings.Base.OverwriteSettingsProfile<Settings.ApplicationSettings>.Instance.MaxRowsPerTable);
            }

            IList<System.Drawing.Color> colors = null;
            GARSALIA.Core.ToleranceDouble toleranceDouble = null;
            VectorGroupToyViewModel vgVM = (VectorGroupToyViewModel)Facade.ViewModelForToy(vectorGroupToy);

            if (vgVM != null)
            {
                // Colours are indexed like the full vector list, so each row looks up the position
                // of its item in that list.
                colors = vgVM.GetColors(vgVM.GetValuesForColor());

                toleranceDouble = vgVM.ToleranceSettingsBindable?.Tolerance;
            }

            bool atLeastOneWasAdded = false;

            for (int i = 0; i < vectors.Count; i++)
            {
                VectorGroupItem item = vectors[i];
                // This is null when no tolerance is known, and the skip test below then never
                // fires, so without a tolerance every vector is listed even in filtered mode.
                bool? wasOutOfTolerance = toleranceDouble?.IsOutsideTolerance(item.GetSignedMagnitude());

                if (onlyShowIfOutOfTolerance && wasOutOfTolerance == false)
                    continue;

                atLeastOneWasAdded = true;
                DisplayCoordinate displayOrigin = Converter.ToDisplay(FrameOfReference, item.Origin);
                DisplayCoordinate displayEndPoint = Converter.ToDisplay(FrameOfReference,
                                                                                item.GetEndPoint());
                DisplayFreeVector displayDelta = Converter.ToDisplay(FrameOfReference, item.Delta);

                // The name is blank when the source entity is not a Toy. The magnitude text gets a
                // leading minus when the delta is not positive, so the last column shows the
                // direction of the deviation.
                List<object> currentRow = new List<object>
                {
                    (item.SourceEntity as Toy)?.Name ?? "",
                    displayOrigin.DisplayValueX,
                    displayOrigin.DisplayValueY,
                    displayOrigin.DisplayValueZ,
                    displayEndPoint.DisplayValueX,
                    displayEndPoint.DisplayValueY,
                    displayEndPoint.DisplayValueZ,
                    displayDelta.DisplayValueX,
                    displayDelta.DisplayValueY,
                    displayDelta.DisplayValueZ,
                    item.IsDeltaPositive ? displayDelta.DisplayValueMag : "-" + displayDelta.DisplayValueMag
                };

                AddRow(ref gridTable, currentRow.ToArray());

                // An index of -1 means no colour: either the view model gave no colours or the
                // item is absent from the full list. The upper bound guards against a colour list
                // shorter than the vector list.
                int colorIndex = colors != null ? vectorGroupToy.Vectors.IndexOf(item) : -1;
                if (colorIndex >= 0 && colorIndex < colors.Count)
                {
                    System.Drawing.Color c = colors[colorIndex];
                    // The 10 matches the zero-based position of the magnitude value in the
                    // eleven-item row built above.
                    SetCellBkgndColor(gridTable,
                                      System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B),
                                      10, -1);
                    // Perceived brightness is a weighted sum of squared channels, compared with
                    // 130 squared (16900). Pure blue (0,0,255) gives 0.068 × 65025 ≈ 4422, below
                    // the limit, so its text turns white. Yellow (255,255,0) gives about 60603 and
                    // keeps the default text colour.
                    var lum = 0.241 * (Math.Pow(c.R, 2)) + 0.691 * (Math.Pow(c.G, 2)) + 0.068 * (Math.Pow(c.B, 2));
                    if (lum < 130 * 130)
                    {
                        SetCellTextColor (gridTable, System.Windows.Media.Colors.White, 10, -1);
                    }
                }
            }

            // This is reached only in filtered mode when every vector was within tolerance,
            // because an unfiltered, non-empty list always adds a row.
            if (!atLeastOneWasAdded)
            {
                AddRow(ref gridTable, new List<object> { Localization.Strings.NoOutOfToleranceValuesToReport }.ToArray());
            }

            AddReportingFrameToTable(ref gridTable);
            FinalizeAndAddTable(gridTable);
        }
    }
}
