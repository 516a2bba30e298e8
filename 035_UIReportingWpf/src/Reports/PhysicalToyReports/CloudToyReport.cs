using GARSALIA.Data.Metrology;
using TV = GARSALIA.Data.Metrology.TV;
using FrC = GARSALIA.Fitting.FrameConstructor;
using FtR = GARSALIA.Fitting.FitResults;
using LSFBF = GARSALIA.Fitting.LeastSquaresFitterBruteForce;
using SMC = GARSALIA.Fitting.ScaledMetricsCalculator;
using VW = UI.BusinessLogic.VectorWrappers;
using GARSALIA.Framework;
using GARSALIA.GDT.Strongly_Typed_Tolerances;
using UI.Interfaces.Navigation.ViewModels.PropertyWindows;
using UI.Interfaces.UserSettings;
using GARSALIA.GDT;
using GARSALIA.Fitting;
using GARSALIA.Core;
using DU1 = GARSALIA.Data.Units.DoubleUnits;
using SLL = UI.Localization.Strings;
using UI.BusinessLogic.DisplayableWrappers;
using UI.BusinessLogic.ViewModels.Toys;
using System.Windows;
using UI.BusinessLogic.ReportGeneration;
using UI.BusinessLogic.Reporting;
using System.Windows.Controls;

namespace UI.Reporting.Wpf.Reports.PhysicalToyReports
{
   /// <summary>
   /// Has no members of its own, so every table it builds comes from the TableReport base.
   /// </summary>
   public class CloudToyReport: TableReport
    {
    }
}
