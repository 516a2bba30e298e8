using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI.BusinessLogic;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Reporting.Wpf.Helpers;
using UI.WpfCore.Converters;
using UI.WpfCore.Services;
using Strings = UI.Localization.Strings;

namespace UI.Reporting.Wpf.Reports
{
    public class TableReport : ReportProvider
    {
        protected enum ColumnFormats
        {
            StatisticValueLowTolHighTolAmtOut = 0,
            StatisticValueTolAmtOut = 1,
            FeaturedXdYdZdMagWeight = 2,
            NamedXdYdZdMag = 3,
            NameError = 4,
            EmptyNomActDeltaTolAmtOut = 5,
            EmptyCount = 6,
            DimensionLength = 7,
            DimensionAngle = 8,
            EmptyXYZ = 9,
            NoData = 10,
            Unknown = 11,
            EmptyMeasuredResult = 12,
            NominalLengthActualLengthScaleFactor = 13,
            NameXYZXYZdXdYdZdMag = 14,
            RelationshipAlignmentDetails = 15,
            SectionNamePointsAbsError = 16,
            Name = 17,
            None = 18
        }

        private class TableFormat
        {
            public TableFormat(string title, ColumnFormats colFormat, string iconResource)
            {
                Title = title;
                ColumnFormat = colFormat;
                IconResource = iconResource;
            }

            public string Title { get; set; }
            public ColumnFormats ColumnFormat { get; set; }
            public string IconResource { get; set; }
        }

        private static readonly Color HeaderColor = Color.FromArgb(255, 38, 62, 88);
        private static readonly Color BorderColor = Colors.Black;
        private static readonly Color IntermediateHeaderColor = Color.FromArgb(255, 120, 144, 170);
        private static readonly Color ReportingFrameCellBackgroundColor = Color.FromArgb(255, 200, 200, 200);
        private static readonly Color DataCellBackground = Colors.White;
        private static readonly Color DataCellForeground = Colors.Black;
        protected static readonly Color InToleranceColor = System.Windows.Media.Colors.LightGreen;
        protected static readonly Color OutOfToleranceColor = System.Windows.Media.Colors.IndianRed;
        protected static readonly Color UnknownColor = System.Windows.Media.Colors.PaleGoldenrod;

        private static readonly FontFamily TitleFont =
            Globals.InUnitTest ? new FontFamily("Comic Sans MS") : new FontFamily(new Uri("pack://application:,,,/UI.WpfCore;component/"), "./Fonts/#Open Sans");

        private static readonly FontFamily HeaderFont =
            Globals.InUnitTest ? new FontFamily("Comic Sans MS") : new FontFamily(new Uri("pack://application:,,,/UI.WpfCore;component/"), "./Fonts/#Open Sans");

        protected static readonly FontFamily RobotoMonoFont =
            Globals.InUnitTest ? new FontFamily("Comic Sans MS") : new FontFamily(new Uri("pack://application:,,,/UI.WpfCore;component/"), "./Fonts/#Roboto Mono");

        protected const double BodyFontSize = 9.0D;

        private const double TitleFontSize = 10.0D;

        protected const string EmptyCell = "";

        protected const string InvalidCell = "---";

        private const int InnerBorderThickness = 1;

        private const int OuterBorderThickness = 2;

        private TableFormat _lastTableFormat;

        private double _rowHeight;

        protected Grid SetupNewTable(string title, ColumnFormats columnFormat, string iconResource = null)
        {
            _lastTableFormat = new TableFormat(title, columnFormat, iconResource);
            var table = new Grid
            {
                Margin = ForReport ? new Thickness(0, 0, 0, 20) : new Thickness(0),
                Background = null,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            var columns = GetColumnsFromFormat(columnFormat);
            for (var i = 0; i < columns.Count; i++)
            {
                // The first column takes the remaining width and the others size to their content,
                // so names wrap into the free space while the value columns stay tight.
                table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, i == 0 ? GridUnitType.Star : GridUnitType.Auto) });
            }

            table.RowDefinitions.Add(new RowDefinition());

            // Add Title
            var titleBg = new Border
            {
                Background = new SolidColorBrush(HeaderColor),
                BorderBrush = new SolidColorBrush(BorderColor),
                BorderThickness = new Thickness(OuterBorderThickness, OuterBorderThickness, OuterBorderThickness, 0)
            };
            Grid.SetColumn(titleBg, 0);
            Grid.SetRow(titleBg, 0);
            // The title background spans both the title row and the column-header row, so the
            // header cells, which have no background of their own, show the header color.
            Grid.SetRowSpan(titleBg, 2);
            Grid.SetColumnSpan(titleBg, columns.Count);
            table.Children.Add(titleBg);
            var titleBlock = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 2, 5, 2)
            };
            Grid.SetColumn(titleBlock, 0);
            Grid.SetRow(titleBlock, 0);
            Grid.SetColumnSpan(titleBlock, columns.Count);
            table.Children.Add(titleBlock);

            // If an icon was provided, add it to the table. This icon needs to be a ControlTemplate in the Application.
            if (iconResource != null && Application.Current?.FindResource(iconResource) is ControlTemplate iconTemplate)
            {
                var icon = new ContentControl
                {
                    Template = iconTemplate,
                    Margin = new Thickness(0, 0, 3, 0),
                    Height = TitleFontSize // set the height to the font height so it will display the appropriate size.
                };
                titleBlock.Children.Add(icon);
            }

            var titleTb = new TextBlock
            {
                Foreground = System.Windows.Media.Brushes.White,
                FontFamily = TitleFont,
                FontSize = TitleFontSize,
                FontWeight = FontWeights.Bold,
                Text = title,
                VerticalAlignment = VerticalAlignment.Center,
                LineHeight = double.NaN
            };
            titleBlock.Children.Add(titleTb);

            // Add Row under title
            _rowHeight = MeasureUiElement(table).Height;
            table.RowDefinitions.Add(new RowDefinition());
            for (var i = 0; i <= columns.Count - 1; i++)
            {
                var isFirstCol = i == 0;
                var isLastCol = i == columns.Count - 1;

                var cellBg = new Border
                {
                    BorderBrush = System.Windows.Media.Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 0, InnerBorderThickness),
                    Padding = new Thickness(isFirstCol ? 3 : 12, 2, isLastCol ? 3 : 12, 2)
                };
                Grid.SetColumn(cellBg, i);
                Grid.SetRow(cellBg, 1);
                table.Children.Add(cellBg);
                var headerTb = new TextBlock
                {
                    Text = columns[i],
                    FontSize = BodyFontSize,
                    FontFamily = HeaderFont,
                    Foreground = System.Windows.Media.Brushes.White,
                    LineHeight = double.NaN,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = isFirstCol ? HorizontalAlignment.Left : HorizontalAlignment.Right,
                    Tag = "Data" // tag this as data so it displays in the same font size as the rest of the table.
                };
                cellBg.Child = headerTb;
            }

            // Move it to next page if we don't have enough room for the headers and at least one row
            if (ForReport)
            {
                // Doubling the header height is the rough test for "headers plus at least one
                // row"; if that does not fit, a new page is started before any row is added so the
                // header is not stranded at the foot of a page.
                if (MeasureUiElement(table).Height * 2 > ReportGenerator.AvailableHeight)
                {
                    ReportGenerator.CreateAndInitNewPage();
                }
            }

            return table;
        }

        protected void FinalizeAndAddTable(Grid table)
        {
            // Make the bottom border a bit thicker only in the bottom row of cells.
            foreach (var border in UiHelper.FindVisualChildren<Border>(table).Where(b => Grid.GetRow(b) == table.RowDefinitions.Count - 1).ToList())
            {
                border.BorderThickness = new Thickness(border.BorderThickness.Left, border.BorderThickness.Top, border.BorderThickness.Right, OuterBorderThickness);
            }

            // Each table is kept in _generatedElements, and it is placed on a report page only
            // when ForReport is set.
            _generatedElements.Add(table);
            if (ForReport)
            {
                ReportGenerator.AddElementToCurrentPage(table);
            }
        }

        /// <summary>
        /// Create a title for a table report based on the toy being processed.
        /// </summary>
        /// <returns>string title to include in the table name</returns>
        protected virtual string TableTitle()
        {
            return ToyVmToReport.GetToy().Name + " (" + ToyVmToReport.GetToy().DescriptiveName + ")";
        }

        protected void AddCriteriaToTable(ref Grid table, ICriteria vm)
        {
            // The criteria set depends on FrameOfReference; if the view model or the set for that
            // frame is null, no rows are added.
            var activeCriteriaSet = vm?.Criteria.GetCriteriaSetInFrame(FrameOfReference);
            if (activeCriteriaSet == null) return;
            var toHide = vm.CriteriaTypesToHide();
            foreach (var criteriaDouble in activeCriteriaSet.CriteriaList.Where(item => !toHide.Contains(item.Tag)))
            {
                // A tag missing from ActiveCriteriaSettings is shown, and only a tag explicitly
                // set to false is skipped.
                if (vm.ActiveCriteriaSettings.ContainsKey(criteriaDouble.Tag) && !vm.ActiveCriteriaSettings[criteriaDouble.Tag])
                {
                    continue;
                }
                var criteriaToDisplay = Converter.ToDisplay(criteriaDouble);
                if (criteriaToDisplay.Value.Criteria is CriteriaGDT gdt)
                {
                    var gdtCriteria = gdt.Check;
                    var gdtResults = gdtCriteria.LastEvalResults;
                    if (gdtResults == null)
                    {
                        // With no evaluation results the GDT row shows the frame and placeholders,
                        // and the status column is never colored.
                        AddRow(ref table, gdtCriteria, EmptyCell, InvalidCell, InvalidCell, InvalidCell, InvalidCell);
                        continue;
                    }

                    var tolerance = Converter.ToDisplay(gdtResults.AllowedTolerance);
                    if (gdtResults.OverallStatus == GARSALIA.GDT.GDTResults.Status.Unknown)
                    {
                        // For an invalid result the actual and deviation are replaced by
                        // placeholders, but the allowed tolerance is still shown.
                        AddRow(ref table, gdtCriteria, EmptyCell, InvalidCell, InvalidCell, tolerance.DisplayValue);
                    }
                    else
                    {
                        AddRow(ref table, gdtCriteria, EmptyCell, criteriaToDisplay.DisplayActual, criteriaToDisplay.DisplayDelta, tolerance.DisplayValue);
                    }

                    // Column 5 is the Amt_Out column of EmptyNomActDeltaTolAmtOut; status text and
                    // color overwrite whatever AddRow put there, and any other status leaves that
                    // cell as it is.
                    switch (gdtResults.OverallStatus)
                    {
                        case GARSALIA.GDT.GDTResults.Status.Fail:
                            SetCell(table, 5, Strings.Fail);
                            SetCellBkgndColor(table, OutOfToleranceColor, 5);
                            break;
                        case GARSALIA.GDT.GDTResults.Status.Pass:
                            SetCell(table, 5, Strings.Pass_Status);
                            SetCellBkgndColor(table, InToleranceColor, 5);
                            break;
                        case GARSALIA.GDT.GDTResults.Status.Unknown:
                            SetCell(table, 5, Strings.Invalid);
                            SetCellBkgndColor(table, UnknownColor, 5);
                            break;
                    }
                }
                else
                {
                    // This is a normal tolerance, not GDT.
                    var actualString = criteriaToDisplay.DisplayActual;
                    // A tolerance with no high or low side set, or no tolerance at all, is passed
                    // as both flags false.
                    var tolerance = ToleranceHelper.GetToleranceString(criteriaDouble.Tolerance?.UseHigh ?? false, criteriaDouble.Tolerance?.UseLow ?? false, criteriaToDisplay, false);
                    AddRow(ref table, criteriaToDisplay.Name, criteriaToDisplay.DisplayNominal, actualString, criteriaToDisplay.DisplayDelta, tolerance, criteriaToDisplay.DisplayAmountOut);
                    if (criteriaToDisplay.Value.ToleranceResult != null)
                    {
                        // Any result other than Pass, not only Fail, is colored as out of
                        // tolerance; with no result the cell stays white.
                        if (criteriaToDisplay.Value.ToleranceResult.Result == ToleranceDouble.TolResult.WithinTol)
                        {
                            SetCellBkgndColor(table, InToleranceColor, 5);
                        }
                        else
                        {
                            SetCellBkgndColor(table, OutOfToleranceColor, 5);
                        }
                    }
                }
            }
        }

        protected void AddReportingFrameToTable(ref Grid table)
        {
            // The row is added only when a non-working frame is set, so tables shown in the
            // working frame get no frame footer.
            if (NonWorkingFrameOfReference == null) return;
            AddRow(ref table, Strings.Reporting_Frame + ": " + NonWorkingFrameOfReference.Name);
            SetCellFont(table, RobotoMonoFont, BodyFontSize, bold: true, italic: true, 0);
            SetCellAlignment(table, HorizontalAlignment.Left, VerticalAlignment.Center, 0);
            // Cell borders are redrawn so the footer has a thick outer frame and no inner vertical
            // lines; the first, middle and last columns each need their own edge thickness.
            SetCellBorders(table, new Thickness(OuterBorderThickness, InnerBorderThickness, 0, OuterBorderThickness), 0);
            SetCellBkgndColor(table, ReportingFrameCellBackgroundColor, 0);
            // The loop covers only the middle columns; the first and last are handled on their own
            // for their outer edges.
            for (var i = 1; i < table.ColumnDefinitions.Count - 1; i++)
            {
                SetCellBorders(table, new Thickness(0, InnerBorderThickness, 0, OuterBorderThickness), i);
                SetCellBkgndColor(table, ReportingFrameCellBackgroundColor, i);
            }

            SetCellBorders(table, new Thickness(0, InnerBorderThickness, OuterBorderThickness, OuterBorderThickness), table.ColumnDefinitions.Count - 1);
            SetCellBkgndColor(table, ReportingFrameCellBackgroundColor, table.ColumnDefinitions.Count - 1);
        }

        protected void AddIntermediateHeaderToTable(ref Grid table, HorizontalAlignment horizontalAlignment, List<object> headers)
        {
            AddRow(ref table, headers.ToArray());
            for (var i = 0; i < table.ColumnDefinitions.Count; i++)
            {
                SetCellFont(table, RobotoMonoFont, BodyFontSize, bold: true, italic: false, i);
                SetCellTextColor(table, System.Windows.Media.Colors.White, i);
                SetCellAlignment(table, horizontalAlignment, VerticalAlignment.Center, i);
                SetCellBkgndColor(table, IntermediateHeaderColor, i);
            }
        }

        protected void AddRow(ref Grid table, params object[] args)
        {
            // Runs before the row is added, so a full table is finalized and replaced through the
            // ref parameter; callers must keep using the table they passed in, because it may now
            // be a new Grid on a new page.
            EnsureTableFits(ref table);
            // Add the new row
            var rowDefinition = new RowDefinition { Height = GridLength.Auto };
            table.RowDefinitions.Add(rowDefinition);
            for (var i = 0; i < table.ColumnDefinitions.Count; i++)
            {
                // Missing or null arguments become empty cells, so a row always fills every
                // column; arguments beyond the column count are ignored.
                SetCell(table, i, args.Length > i && args[i] != null ? args[i] : EmptyCell);
            }
        }

        /// <summary>
        /// Check if the current table is too large to fit on the current available space. If it is this will close the current table, and add an additional one.
        /// </summary>
        /// <param name="table">The table to add a new row to.</param>
        private void EnsureTableFits(ref Grid table)
        {
            if (ForReport)
            {
                // The table is measured before the new row exists, so _rowHeight stands in for the
                // row about to be added; it is the height of the title row measured in
                // SetupNewTable, not of a data row.
                if (MeasureUiElement(table).Height + _rowHeight > ReportGenerator.AvailableHeight)
                {
                    FinalizeAndAddTable(table);
                    // The continued table gets the same title, column format and icon as the last
                    // one set up, so every page repeats the same header.
                    table = SetupNewTable(_lastTableFormat);
                }
            }
        }

        protected void SetCell(Grid table, int column, object value, int columnSpan = 1)
        {
            var isFirstCol = column == 0;
            var isLastCol = column == table.ColumnDefinitions.Count - 1;
            var cellBg = new Border
            {
                BorderBrush = System.Windows.Media.Brushes.Black,
                BorderThickness = new Thickness(isFirstCol ? OuterBorderThickness : 0, 0, isLastCol ? OuterBorderThickness : 0, InnerBorderThickness),
                Background = new SolidColorBrush(DataCellBackground),
                Padding = new Thickness(isFirstCol ? 3 : 12, 2, isLastCol ? 3 : 12, 2)
            };
            Grid.SetColumn(cellBg, column);
            Grid.SetColumnSpan(cellBg, columnSpan);
            // A cell is always placed in the last row, so SetCell writes only to the row most
            // recently added.
            Grid.SetRow(cellBg, table.RowDefinitions.Count - 1);
            // An existing cell at the same row and column is removed first, so calling SetCell
            // again, as the GDT status column does, replaces the cell instead of stacking two
            // borders.
            var oldCell = GetCellContents(table, column, table.RowDefinitions.Count - 1);
            if (oldCell != null)
                table.Children.Remove(oldCell);
            table.Children.Add(cellBg);
            // A GDT check is drawn as a feature control frame rather than text; the dictionary
            // pairs the check with its first bucket holder for the view model.
            if (value is GDTCheckToy gdtCheckToy)
            {
                var bucketDictionary = new Dictionary<GDTCheckToy, IGDTBucket>
                {
                    { gdtCheckToy, gdtCheckToy.GetFirstGDTBucketHolder() }
                };
                var viewbox = CheckToyToFCFViewboxConverter.GetFeatureControlFrameViewbox(new GDTViewModel(gdtCheckToy.GetFacade(), bucketDictionary, null), "ReportingForegroundBrush");
                viewbox.Height = 19;
                viewbox.Margin = new Thickness(-3, 0, 0, 0); //Remove blank space in the starting line of the FCF
                cellBg.Child = viewbox;
            }
            else
            {
                var valueTb = new TextBlock
                {
                    Text = value.ToString(),
                    FontSize = BodyFontSize,
                    FontFamily = RobotoMonoFont,
                    FontWeight = isFirstCol ? FontWeights.Bold : FontWeights.Normal,
                    Foreground = new SolidColorBrush(DataCellForeground),
                    LineHeight = double.NaN,
                    TextWrapping = TextWrapping.NoWrap,
                    TextTrimming = TextTrimming.None,
                    Tag = "Data" // tag this as data so it displays in the same font size as the rest of the table.
                };


                cellBg.Child = valueTb;
            }

            ((FrameworkElement)cellBg.Child).HorizontalAlignment = isFirstCol ? HorizontalAlignment.Left : HorizontalAlignment.Right;
        }

        protected void SetCellBkgndColor(Grid table, Color colorToSet, int col, int row = -1)
        {
            // A row of -1 means the last row, which is the row AddRow has just created.
            if (row == -1)
            {
                row = table.RowDefinitions.Count - 1;
            }

            var border = GetCellContents(table, col, row);
            if (border != null)
            {
                border.Background = new SolidColorBrush(colorToSet);
            }
        }

        protected void SetCellBorders(Grid table, Thickness thickness, int col, int row = -1)
        {
            if (row == -1)
            {
                row = table.RowDefinitions.Count - 1;
            }

            var border = GetCellContents(table, col, row);
            if (border != null)
            {
                border.BorderThickness = thickness;
            }
        }

        protected void SetCellFont(Grid table, FontFamily font, double fontPointSize, bool bold, bool italic, int col, int row = -1)
        {
            // The cell is skipped unless it holds a TextBlock, so font, color and alignment
            // changes leave feature control frame cells untouched; a missing cell is also ignored.
            if (!(GetCellContents(table, col, row)?.Child is TextBlock textBlock)) return;
            textBlock.FontFamily = font;
            textBlock.FontSize = fontPointSize;
            textBlock.FontWeight = bold ? FontWeights.Bold : FontWeights.Normal;
            textBlock.FontStyle = italic ? FontStyles.Italic : FontStyles.Normal;
        }

        protected void SetCellTextColor(Grid table, Color color, int col, int row = -1)
        {
            if (!(GetCellContents(table, col, row)?.Child is TextBlock textBlock)) return;
            textBlock.Foreground = new SolidColorBrush(color);
        }

        protected void SetCellAlignment(Grid table, HorizontalAlignment hAlign, VerticalAlignment vAlign, int col = 1, int row = -1)
        {
            if (!(GetCellContents(table, col, row)?.Child is TextBlock textBlock)) return;
            textBlock.HorizontalAlignment = hAlign;
            textBlock.VerticalAlignment = vAlign;
        }

        private Border GetCellContents(Grid table, int col, int row = -1)
        {
            if (row == -1)
            {
                row = table.RowDefinitions.Count - 1;
            }

            // Only the first Border at the position is used; SetCell removes the old one, so there
            // should be just one per cell.
            return UiHelper.FindVisualChildren<Border>(table).FirstOrDefault(b => Grid.GetRow(b) == row && Grid.GetColumn(b) == col);
        }

        /// <summary>
        /// Add a String to a report table
        /// </summary>
        /// <param name="table">The table (Grid) to add the new row to.</param>
        /// <param name="descriptor">The name to use for the new row.</param>
        /// <param name="val">The value to list in the later columns.</param>
        protected void AddString(ref Grid table, string descriptor, string val)
        {
            AddRow(ref table, descriptor, val ?? InvalidCell);
            SetCellFont(table, RobotoMonoFont, BodyFontSize, false, false, 1);
        }

        /// <summary>
        /// Add an integer value to a report table
        /// </summary>
        /// <param name="table">The table (Grid) to add the new row to.</param>
        /// <param name="descriptor">The name to use for the new row.</param>
        /// <param name="val">The value to list in the later columns.</param>
        /// <param name="tolerance">The highest value still in tolerance; 0 to not color the value.</param>
        protected void AddLong(ref Grid table, string descriptor, ulong? val, ulong tolerance = 0)
        {
            AddRow(ref table, descriptor, val?.ToString("N0") ?? InvalidCell);
            SetCellFont(table, RobotoMonoFont, BodyFontSize, false, false, 1);
            // A tolerance of 0 turns coloring off, and a value equal to the tolerance still counts
            // as in tolerance; for example, with tolerance 100 a value of 100 is green and 101 is
            // red.
            if (tolerance > 0 && val.HasValue)
            {
                SetCellBkgndColor(table, val > tolerance ? OutOfToleranceColor : InToleranceColor, 1);
            }
        }

        /// <summary>
        /// Add a scale factor value to the report table. This will show up with a % sign.
        /// </summary>
        /// <param name="table">The table (Grid) to add the new row to.</param>
        /// <param name="descriptor">The name to use for the new row.</param>
        /// <param name="val">The scale factor value.</param>
        /// <param name="useHighToleranceOnly">True if only the upper tolerance should be displayed.</param>
        /// <param name="tolerance">The tolerance on this measurement type</param>
        protected void AddScale(ref Grid table, string descriptor, double? val, bool useHighToleranceOnly = false, ToleranceDouble tolerance = null)
        {
            var isOutOfTolerance = false;
            var i = new List<object> { descriptor, Converter.ToDisplayScale(val).DisplayValue };
            if (tolerance != null)
            {
                // With useHighToleranceOnly the low column is left out entirely, not left blank,
                // so the columns match a table that has no Low_Tol column.
                if (!useHighToleranceOnly) i.Add(tolerance.UseLow ? Converter.ToDisplayScale(tolerance.LowTol).DisplayValue : string.Empty);
                i.Add(tolerance.UseHigh ? Converter.ToDisplayScale(tolerance.HighTol).DisplayValue : string.Empty);
                if (val != null)
                {
                    isOutOfTolerance = tolerance.IsOutsideTolerance(val.Value);
                    // Amount out is filled only when the value is outside tolerance; otherwise the
                    // cell is an empty string and nothing is colored green.
                    i.Add(isOutOfTolerance ? Converter.ToDisplayScale(tolerance.EvaluateAmountOut(val.Value)).DisplayValue : string.Empty);
                }
            }

            AddRow(ref table, i.ToArray());
            if (isOutOfTolerance) SetCellBkgndColor(table, OutOfToleranceColor, 1);
        }

        /// <summary>
        /// Add a unitless value to the report table.
        /// </summary>
        /// <param name="table">The table (Grid) to add the new row to.</param>
        /// <param name="descriptor">The name to use for the new row.</param>
        /// <param name="val">The unitless value.</param>
        /// <param name="useHighToleranceOnly">True if only the upper tolerance should be displayed.</param>
        /// <param name="tolerance">The tolerance on this measurement type</param>
        protected void AddUnitless(ref Grid table, string descriptor, double? val, bool useHighToleranceOnly = false, ToleranceDouble tolerance = null)
        {
            var isOutOfTolerance = false;
            var i = new List<object> { descriptor, Converter.ToDisplayUnitless(val).DisplayValue };
            if (tolerance != null)
            {
                if (!useHighToleranceOnly) i.Add(tolerance.UseLow ? Converter.ToDisplayUnitless(tolerance.LowTol).DisplayValue : string.Empty);
                i.Add(tolerance.UseHigh ? Converter.ToDisplayUnitless(tolerance.HighTol).DisplayValue : string.Empty);
                if (val != null)
                {
                    isOutOfTolerance = tolerance.IsOutsideTolerance(val.Value);
                    i.Add(isOutOfTolerance ? Converter.ToDisplayUnitless(tolerance.EvaluateAmountOut(val.Value)).DisplayValue : string.Empty);
                }
            }

            AddRow(ref table, i.ToArray());
            if (isOutOfTolerance) SetCellBkgndColor(table, OutOfToleranceColor, 1);
        }

        /// <summary>
        /// Add a percentage value to the report table. This will show up with a % sign.
        /// </summary>
        /// <param name="table">The table (Grid) to add the new row to.</param>
        /// <param name="descriptor">The name to use for the new row.</param>
        /// <param name="percentage">The value as a percentage.</param>
        protected void AddPercentage(ref Grid table, string descriptor, double? percentage)
        {
            // The "0.0%" format multiplies by 100, so a fraction is expected; for example, 0.125
            // shows as 12.5%.
            AddRow(ref table, descriptor, percentage?.ToString("0.0%") ?? InvalidCell);
        }

        /// <summary>
        /// Add a length value to the report table.
        /// </summary>
        /// <param name="table">The table (Grid) to add the new row to.</param>
        /// <param name="descriptor">The name to use for the new row.</param>
        /// <param name="val">The value in meters for the measured length.</param>
        /// <param name="useHighToleranceOnly">True if only the upper tolerance should be displayed.</param>
        /// <param name="tolerance">The tolerance on this measurement type</param>
        /// <param name="onlyShowIfOutOfTolerance">Only add this row if it is out of tolerance</param>
        protected void AddLength(ref Grid table, string descriptor, double? val, bool useHighToleranceOnly = false, ToleranceDouble tolerance = null, bool onlyShowIfOutOfTolerance = false)
        {
            var isOutOfTolerance = false;
            var i = new List<object> { descriptor, Converter.ToDisplay(val).DisplayValue };
            if (tolerance != null)
            {
                var toleranceTxt = Converter.ToDisplayToleranceDoubleLength(tolerance);
                i.Add(toleranceTxt.DisplayValue);
                if (val != null)
                {
                    isOutOfTolerance = tolerance.IsOutsideTolerance(val.Value);
                    // Returns before AddRow, so a row within tolerance is never added when
                    // onlyShowIfOutOfTolerance is set.
                    if (onlyShowIfOutOfTolerance && !isOutOfTolerance) return;
                    i.Add(isOutOfTolerance ? Converter.ToDisplay(tolerance.EvaluateAmountOut(val.Value)).DisplayValue : string.Empty);
                }
            }

            AddRow(ref table, i.ToArray());
            // The last column is colored, which is the amount-out cell only when the table has
            // exactly four columns such as StatisticValueTolAmtOut.
            if (tolerance != null && val != null) SetCellBkgndColor(table, isOutOfTolerance ? OutOfToleranceColor : InToleranceColor, table.ColumnDefinitions.Count - 1);
        }

        /// <summary>
        /// Add an angle value to the report table.
        /// </summary>
        /// <param name="table">The table (Grid) to add the new row to.</param>
        /// <param name="descriptor">The name to use for the new row.</param>
        /// <param name="val">The value in radians to show an angle for.</param>
        /// <param name="angleTolerance">The angle tolerance to use for this measurement.</param>
        protected void AddAngle(ref Grid table, string descriptor, double? val, ToleranceDouble angleTolerance = null)
        {
            var isOutOfTolerance = false;
            var i = new List<object> { descriptor, Converter.ToDisplayAngle(val).DisplayValue };
            if (angleTolerance != null)
            {
                var toleranceTxt = Converter.ToDisplayToleranceDoubleAngle(angleTolerance);
                i.Add(toleranceTxt.DisplayValue);
                if (val != null)
                {
                    isOutOfTolerance = angleTolerance.IsOutsideTolerance(val.Value);
                    i.Add(isOutOfTolerance ? Converter.ToDisplayAngle(angleTolerance.EvaluateAmountOut(val.Value)).DisplayValue : string.Empty);
                }
            }

            AddRow(ref table, i.ToArray());
            // The colored column is the last value added to this row, whether that is amount out
            // or, when in tolerance, the empty amount-out cell.
            if (val != null && angleTolerance != null) SetCellBkgndColor(table, isOutOfTolerance ? OutOfToleranceColor : InToleranceColor, i.Count - 1);
        }

        private void AddDisplayVectorValue<TVector>(ref Grid table, string descriptor, DisplayVectorBase<TVector> vectorToAdd, TVector vectorInBuilding, bool showMagnitude, Func<double, bool> isOutsideToleranceCheck) where TVector : NVector
        {
            var args = new List<object> { descriptor, vectorToAdd.DisplayValueX, vectorToAdd.DisplayValueY, vectorToAdd.DisplayValueZ };
            if (showMagnitude) args.Add(vectorToAdd.DisplayValueMag);

            AddRow(ref table, args.ToArray());
            // The check is made on the raw vector (vectorInBuilding), not on the displayed frame
            // values, so colors do not depend on the reporting frame.
            if (vectorToAdd.Value == null || isOutsideToleranceCheck == null) return;
            SetCellBkgndColor(table, isOutsideToleranceCheck.Invoke(vectorInBuilding.X) ? OutOfToleranceColor : InToleranceColor, 1);
            SetCellBkgndColor(table, isOutsideToleranceCheck.Invoke(vectorInBuilding.Y) ? OutOfToleranceColor : InToleranceColor, 2);
            SetCellBkgndColor(table, isOutsideToleranceCheck.Invoke(vectorInBuilding.Z) ? OutOfToleranceColor : InToleranceColor, 3);
            if (showMagnitude)
            {
                // Magnitude is checked on the vector length; for example, (3, 4, 0) gives 5.
                SetCellBkgndColor(table, isOutsideToleranceCheck.Invoke(vectorInBuilding.Length()) ? OutOfToleranceColor : InToleranceColor, 4);
            }
        }

        /// <summary>
        /// Add a coordinate to a table.
        /// </summary>
        /// <param name="table">The table to add this row to.</param>
        /// <param name="descriptor">The name to use for this row.</param>
        /// <param name="vectorToAdd">The coordinate to add to the table.</param>
        /// <param name="showMagnitude">True to show the magnitude in the last cell.</param>
        /// <param name="isOutsideTolerance">A function to call to flag a given number as out of tolerance. If null tolerance is not used.</param>
        protected void AddNVector(ref Grid table, string descriptor, NVector vectorToAdd, bool showMagnitude = false, Func<double, bool> isOutsideTolerance = null)
        {
            var displayCoordinate = Converter.ToDisplay(FrameOfReference, vectorToAdd);
            AddDisplayVectorValue(ref table, descriptor, displayCoordinate, vectorToAdd, showMagnitude, isOutsideTolerance);
        }

        /// <summary>
        /// Add a FreeVector to a table.
        /// </summary>
        /// <param name="table">The table to add this row to.</param>
        /// <param name="descriptor">The name to use for this row.</param>
        /// <param name="vectorToAdd">The coordinate to add to the table.</param>
        /// <param name="showMagnitude">True to show the magnitude in the last cell.</param>
        /// <param name="isOutsideTolerance">A function to call to flag a given number as out of tolerance. If null tolerance is not used.</param>
        protected void AddNFreeVector(ref Grid table, string descriptor, NFreeVector vectorToAdd, bool showMagnitude = false, Func<double, bool> isOutsideTolerance = null)
        {
            var displayVector = Converter.ToDisplay(FrameOfReference, vectorToAdd);
            AddDisplayVectorValue(ref table, descriptor, displayVector, vectorToAdd, showMagnitude, isOutsideTolerance);
        }

        /// <summary>
        /// Add a length vector to a table.
        /// </summary>
        /// <param name="table">The table to add this row to.</param>
        /// <param name="descriptor">The name to use for this row.</param>
        /// <param name="vectorToAdd">The coordinate to add to the table.</param>
        /// <param name="showMagnitude">True to show the magnitude in the last cell.</param>
        /// <param name="isOutsideTolerance">A function to call to flag a given number as out of tolerance. If null tolerance is not used.</param>
        protected void AddLengthVector(ref Grid table, string descriptor, NVector vectorToAdd, bool showMagnitude = false, Func<double, bool> isOutsideTolerance = null)
        {
            var displayVector = Converter.ToDisplayLengthVector(vectorToAdd);
            AddDisplayVectorValue(ref table, descriptor, displayVector, vectorToAdd, showMagnitude, isOutsideTolerance);
        }

        /// <summary>
        /// Add a UnitVector to a table.
        /// </summary>
        /// <param name="table">The table to add this row to.</param>
        /// <param name="descriptor">The name to use for this row.</param>
        /// <param name="vectorToAdd">The coordinate to add to the table.</param>
        protected void AddUnitVector(ref Grid table, string descriptor, NUnitVector vectorToAdd)
        {
            var displayVector = Converter.ToDisplay(FrameOfReference, vectorToAdd);
            AddDisplayVectorValue(ref table, descriptor, displayVector, vectorToAdd, false, null);
        }

        /// <summary>
        /// Add a transformation as three vectors with rotations around the axes.
        /// </summary>
        /// <param name="table">The table to add this row to.</param>
        /// <param name="descriptor">The name to use for this row.</param>
        /// <param name="transform">The transform to add to the table.</param>
        protected void AddFixedXYZRotations(ref Grid table, string descriptor, NTransform transform)
        {
            var transformDisplay = Converter.ToDisplay(FrameOfReference, transform);
            AddRow(ref table, descriptor, transformDisplay.DisplayValueFixedAngleRx(Converter), transformDisplay.DisplayValueFixedAngleRy(Converter),
                transformDisplay.DisplayValueFixedAngleRz(Converter));
        }

        /// <summary>
        /// Add the projected angles of a direction vector.
        /// </summary>
        /// <param name="table">The table to add this row to.</param>
        /// <param name="descriptor">The name to use for this row.</param>
        /// <param name="directionVector">The vector to show angles to.</param>
        protected void AddProjectedAngles(ref Grid table, string descriptor, NUnitVector directionVector)
        {
            var angles = Converter.ToDisplayProjectedAngles(FrameOfReference, directionVector);
            AddRow(ref table, descriptor, angles.DisplayValueRx, angles.DisplayValueRy, angles.DisplayValueRz);
        }

        /// <summary>
        /// Add details of a feature fit to a report table. The strength should have already been computed.
        /// </summary>
        /// <param name="table">The table (Grid) to add the new row to.</param>
        /// <param name="fitResults">The fit results to add to the table</param>
        protected void AddFitSummary(ref Grid table, GARSALIA.Fitting.FitResults fitResults)
        {
            // The blank row separates the fit summary from the rows above it.
            AddRow(ref table, "");
            AddLength(ref table, Strings.RMS_Error, fitResults.Rms, true, null);
            AddLength(ref table, Strings.Max_Error, fitResults.Max, true, null);
            AddLength(ref table, Strings.Avg_Error, fitResults.Avg, true, null);
            // The cast to ulong comes before AddLong, so a negative count would wrap to a very
            // large number.
            AddLong(ref table, Strings.Count, (ulong)fitResults.Count, 0);
        }

        /// <summary>
        /// Adds details of a construction to a report table with error values.
        /// </summary>
        /// <param name="fitDetailsBindable">The fit details whose errors are listed.</param>
        /// <param name="onlyShowIfOutOfTolerance">Only list the errors that are out of tolerance.</param>
        protected void AddFitDetails(ConstructionFitDetailsBindable fitDetailsBindable, bool onlyShowIfOutOfTolerance = false)
        {
            var nameErrorTable = SetupNewTable(string.Format(Strings._0__Fit_Details, TableTitle()), ColumnFormats.NameError);
            // With no errors the table still appears, showing a single placeholder row.
            if (!fitDetailsBindable.HasErrors)
            {
                AddRow(ref nameErrorTable, InvalidCell, InvalidCell);
            }
            else
            {
                var atLeastOneAdded = false;
                foreach (var error in fitDetailsBindable.CurrentErrors)
                {
                    if (!onlyShowIfOutOfTolerance || error.IsOutsideTolerance)
                    {
                        atLeastOneAdded = true;
                        AddRow(ref nameErrorTable, error.Name, error.Value.BindableText);
                        SetCellBkgndColor(nameErrorTable, error.IsOutsideTolerance ? OutOfToleranceColor : InToleranceColor, 1);
                    }
                }

                // When filtering leaves no rows, one message row is added so the table is not
                // empty.
                if (!atLeastOneAdded)
                {
                    AddRow(ref nameErrorTable, Strings.NoOutOfToleranceValuesToReport);
                }
            }

            AddReportingFrameToTable(ref nameErrorTable);
            FinalizeAndAddTable(nameErrorTable);
        }

        private List<string> GetColumnsFromFormat(ColumnFormats columnFormat)
        {
            var columns = new List<string>();
            // A format without a case here returns no columns, so the table gets no column
            // definitions.
            switch (columnFormat)
            {
                case ColumnFormats.StatisticValueLowTolHighTolAmtOut:
                    columns.Add(Strings.Statistic);
                    columns.Add(Strings.Value);
                    columns.Add(Strings.Low_Tol);
                    columns.Add(Strings.High_Tol);
                    columns.Add(Strings.Amt_Out);
                    break;
                case ColumnFormats.StatisticValueTolAmtOut:
                    columns.Add(Strings.Statistic);
                    columns.Add(Strings.Value);
                    columns.Add(Strings.Tol);
                    columns.Add(Strings.Amt_Out);
                    break;
                case ColumnFormats.FeaturedXdYdZdMagWeight:
                    columns.Add(Strings.Feature);
                    columns.Add("dX");
                    columns.Add("dY");
                    columns.Add("dZ");
                    columns.Add("dMag");
                    columns.Add(Strings.Weight + " [" + Strings.Overall + " (X, Y, Z)]");
                    break;
                case ColumnFormats.NamedXdYdZdMag:
                    columns.Add(Strings.Name);
                    columns.Add("dX");
                    columns.Add("dY");
                    columns.Add("dZ");
                    columns.Add("dMag");
                    break;
                case ColumnFormats.NameError:
                    columns.Add(Strings.Name);
                    columns.Add(Strings.Error);
                    break;
                case ColumnFormats.EmptyNomActDeltaTolAmtOut:
                    columns.Add(Strings.Criteria);
                    columns.Add(Strings.Nominal);
                    columns.Add(Strings.Actual);
                    columns.Add(Strings.Deviation);
                    columns.Add(Strings.Tolerance);
                    columns.Add(Strings.Amt_Out);
                    break;
                case ColumnFormats.EmptyCount:
                    columns.Add(string.Empty);
                    columns.Add(Strings.Count);
                    break;
                case ColumnFormats.DimensionLength:
                    columns.Add(Strings.Dimension);
                    columns.Add(Strings.Length);
                    break;
                case ColumnFormats.DimensionAngle:
                    columns.Add(Strings.Dimension);
                    columns.Add(Strings.Angle);
                    break;
                case ColumnFormats.EmptyXYZ:
                    columns.Add(string.Empty);
                    columns.Add("X");
                    columns.Add("Y");
                    columns.Add("Z");
                    break;
                case ColumnFormats.NoData:
                    columns.Add(string.Empty);
                    break;
                case ColumnFormats.Unknown:
                    columns.Add(Strings.Unknown_Type);
                    break;
                case ColumnFormats.EmptyMeasuredResult:
                    columns.Add(string.Empty);
                    columns.Add(Strings.Measured_Value);
                    columns.Add(Strings.Result);
                    break;
                case ColumnFormats.NominalLengthActualLengthScaleFactor:
                    columns.Add(string.Empty);
                    columns.Add(Strings.Nominal_Length);
                    columns.Add(Strings.Actual_Length);
                    columns.Add(Strings.Scale_Factor);
                    break;
                case ColumnFormats.NameXYZXYZdXdYdZdMag:
                    columns.Add(Strings.Name);
                    columns.Add("X1");
                    columns.Add("Y1");
                    columns.Add("Z1");
                    columns.Add("X2");
                    columns.Add("Y2");
                    columns.Add("Z2");
                    columns.Add("dX");
                    columns.Add("dY");
                    columns.Add("dZ");
                    columns.Add("dMag");
                    break;
                case ColumnFormats.RelationshipAlignmentDetails:
                    columns.Add(Strings.Comparison);
                    columns.Add(Strings.Weight);
                    columns.Add(Strings.Max);
                    columns.Add(Strings.RMS);
                    columns.Add(Strings.Avg);
                    columns.Add(Strings.Residuals);
                    break;
                case ColumnFormats.SectionNamePointsAbsError:
                    columns.Add(Strings.Section_Name);
                    columns.Add(Strings.Points);
                    columns.Add(Strings.Min);
                    columns.Add(Strings.Max);
                    columns.Add(Strings.RMS);
                    columns.Add(Strings.Abs_Error);
                    break;
                case ColumnFormats.None:
                    columns.Add(string.Empty);
                    columns.Add(string.Empty);
                    break;
            }

            return columns;
        }

        /// <summary>
        /// The format argument is not read; the values always come from _lastTableFormat, which
        /// EnsureTableFits relies on to repeat the most recent table layout.
        /// </summary>
        private Grid SetupNewTable(TableFormat format)
        {
            return SetupNewTable(_lastTableFormat.Title, _lastTableFormat.ColumnFormat, _lastTableFormat.IconResource);
        }

        protected void ReportSummaryStatistics(ref Grid table, IColorizedToyVm colorizedToyVm)
        {
            // The colorizer is cast to ColorizerBindable; any other implementation throws here.
            var colorizerBindable = (ColorizerBindable)colorizedToyVm.ToleranceSettingsBindable.ColorizerBindable;
            var tol = new ToleranceDouble();
            // A tolerance side is set only when its limit has a value, so a missing limit leaves
            // that side unchecked.
            var highVal = colorizerBindable.HighToleranceWrapper.GetLimitValue;
            if (highVal.HasValue)
                tol.SetHigh(highVal.Value);
            var lowVal = colorizerBindable.LowToleranceWrapper.GetLimitValue;
            if (lowVal.HasValue)
                tol.SetLow(lowVal.Value);
            var stats = colorizedToyVm.GetToy() switch { CloudToy c => c.ComputeRegionalValueStatistics(), MeshToy m => m.ComputeRegionalValueStatistics(), VectorGroupToy v => v.ComputeRegionalValueStatistics(), _ => null };
            // Only Min and Max are checked against the colorizer tolerance; the other statistics
            // are shown without color.
            AddLength(ref table, Strings.Abs_Max, stats.MaxAbs, false, null);
            AddLength(ref table, Strings.Min, stats.Min, false, tol);
            AddLength(ref table, Strings.Max, stats.Max, false, tol);
            AddLength(ref table, Strings.Avg, stats.Avg, false, null);
            AddLength(ref table, Strings.RMS, stats.Rms, false, null);
            AddLong(ref table, Strings.Count, (ulong)stats.Count, 0);
        }
    }
}
