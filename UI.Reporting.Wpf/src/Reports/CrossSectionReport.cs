/*
 * Adds a summary table for a cross-section cut view model. The rows are the tolerance, the number
 * of fit results, the signed minimum and maximum whisker magnitudes, the RMS, and the results' Max
 * value. The Min and Max rows are tinted with the out-of-tolerance colour when the matching
 * whisker falls outside the tolerance of the cut's vector group. Any other view model adds
 * nothing.
 */
using System;
using System.Windows.Controls;
using GARSALIA.Data.Metrology;
using UI.Graphics3D.Wpf.Views;
using UI.Reporting.Wpf.ViewModels;
using UI.Reporting.Wpf.Views;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic;
using GARSALIA.Fitting;
using UI.Injection;

namespace UI.Reporting.Wpf.Reports
{
    public class CrossSectionReport : TableReport
    {
        private CrossSectionView _crossView;

        public override void GenerateReportItems()
        {
            if (!(ToyVmToReport is CrossSectionCutToyViewModel xsVM)) { return; }

            Grid gridTable = SetupNewTable(TableTitle(), ColumnFormats.NameError, ToyVmToReport.IconResource);
            FitResults r = xsVM.Toy.Results;
            var whiskers = xsVM.Toy.GetMinMaxWhiskers();
            // This is null when there are no fit results, and the Points row then shows 0 rather
            // than an empty cell.
            var points = r?.Count;
            var min = Converter.ToDisplay(whiskers?.Item1.GetSignedMagnitude());
            var max = Converter.ToDisplay(whiskers?.Item2.GetSignedMagnitude());
            var rms = Converter.ToDisplay(r?.Rms);
            var stdDev = Converter.ToDisplay(r?.Max);

            var tol = xsVM.VectorGroupToyViewModel.ToleranceSettingsBindable.Tolerance;
            var tolDisplay = Converter.ToDisplayToleranceDoubleLength(tol);

            AddRow(ref gridTable, Localization.Strings.Tolerance, tolDisplay.DisplayValue);
            AddRow(ref gridTable, Localization.Strings.Points, points?.ToString() ?? 0.ToString());
            AddRow(ref gridTable, Localization.Strings.Min, min.DisplayValue);

            // The tint is only considered when whiskers exist; without them, neither the Min nor
            // the Max row is coloured.
            if (whiskers.HasValue)
            {
                if (tol.IsOutsideTolerance(whiskers.Value.Item1.GetSignedMagnitude()))
                {
                    SetCellBkgndColor(gridTable, OutOfToleranceColor, 1, -1 );
                }
            }

            AddRow(ref gridTable, Localization.Strings.Max, max.DisplayValue);
            if (whiskers.HasValue)
            {
                if (tol.IsOutsideTolerance(whiskers.Value.Item2.GetSignedMagnitude()))
                {
                    SetCellBkgndColor(gridTable, OutOfToleranceColor, 1, -1);
                }
            }


            AddRow(ref gridTable, Localization.Strings.RMS, rms.DisplayValue);
            AddRow(ref gridTable, Localization.Strings.Max_Absolute_Error, stdDev.DisplayValue);
            AddReportingFrameToTable(ref gridTable);
            FinalizeAndAddTable(gridTable);
        }

        /// <summary>
        /// Disposes the cross-section view, if one was set, before the base clean-up runs.
        /// </summary>
        public override void CleanUp()
        {
            _crossView?.Dispose();
            base.CleanUp();
        }
    }
}
