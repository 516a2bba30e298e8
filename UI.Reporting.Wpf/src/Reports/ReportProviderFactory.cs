/*
 * Picks a report provider for a toy, configures it, and turns its output into WPF elements.
 * GetNewProviderFromObjectType tests the toy's runtime type in a fixed order and returns a new
 * report object for the first match. GetReportProvider then casts that object to ReportProvider
 * and fills in the facade, the toy's view model, the options, the frame of reference and the
 * generator. GetReportItems runs that step and keeps only FrameworkElement output. A toy that
 * matches no specific type gets a CriteriaReport if its view model implements ICriteria, and
 * otherwise no provider.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Windows;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Reporting.Reports;
using UI.Reporting.Wpf.Reports.AlignmentReports;
using UI.Reporting.Wpf.Reports.ConstructionReports;
using UI.Reporting.Wpf.Reports.PhysicalToyReports;

namespace UI.Reporting.Wpf.Reports;

/// <summary>
/// Exported through System.Composition as a shared part, so one instance serves each container; the
/// class has no fields, so nothing carries over between calls.
/// </summary>
[Export(typeof(IReportProviderFactory))]
[Shared]
public class ReportProviderFactory : IReportProviderFactory
{
    /// <summary>
    /// Returns null for a null toy or a toy with no matching report, and the caller must handle
    /// that; the optional arguments default to null and are stored as given.
    /// </summary>
    public IReportProvider GetReportProvider(Toy toy,
                                             IFacade facade,
                                             IReportItemOptionsToyViewModel itemOptions = null,
                                             FrameToy frameOfReference = null,
                                             IReportGenerator generator = null)
    {
        var o = GetNewProviderFromObjectType(toy, facade);
        if (o == null)
        {
            return null;
        }

        // A direct cast, so a provider that is not a ReportProvider throws InvalidCastException
        // here rather than returning null.
        var reportProvider = (ReportProvider)o;

        reportProvider.Facade = facade;
        reportProvider.ToyVmToReport = facade.ViewModelForToy(toy);
        // The "as" casts here and for the generator store null, without throwing, when the
        // argument implements the interface through some other class.
        reportProvider.ReportItemOptions = itemOptions as ReportItemOptionsToyViewModel;
        reportProvider.NonWorkingFrameOfReference = frameOfReference;
        reportProvider.ReportGenerator = generator as ReportGenerator;

        return reportProvider;
    }

    /// <summary>
    /// Passes no frame of reference or generator, so those stay null on the provider used here.
    /// </summary>
    public List<FrameworkElement> GetReportItems(Toy reportableToy, IFacade facade, IReportItemOptionsToyViewModel itemOptions = null)
    {
        var elements = new List<FrameworkElement>();
        var provider = GetReportProvider(reportableToy, facade, itemOptions);

        if (provider == null)
        {
            // An unmatched toy gives an empty list, never null.
            return elements;
        }

        // OfType silently drops null entries and any element that is not a FrameworkElement.
        elements = provider.GetProviderElements().OfType<FrameworkElement>().ToList();

        return elements;
    }

    /// <summary>
    /// The interface member returns object and forwards to the typed public method below.
    /// </summary>
    object IReportProviderFactory.GetNewProviderFromObjectType(Toy toy, IFacade facade) => GetNewProviderFromObjectType(toy, facade);

    public IReportProvider GetNewProviderFromObjectType(Toy toy, IFacade facade)
    {
        if (toy is not null)
        {
            // Checks run top to bottom and the first match wins, so a toy that is both a
            // CloudBundle and a CloudToy gets CloudBundleReport, because that check comes before
            // the CloudToy check.
            if (toy is PointToy)
            {
                return new PointToyReport();
            }

            if (toy is CircleToy)
            {
                return new CircleToyReport();
            }

            if (toy is CloudBundle)
            {
                return new CloudBundleReport();
            }

            if (toy is ConeToy)
            {
                return new ConeToyReport();
            }

            if (toy is CylinderToy)
            {
                return new CylinderToyReport();
            }

            if (toy is EllipseToy)
            {
                return new EllipseToyReport();
            }

            if (toy is FrameToy)
            {
                return new FrameToyReport();
            }

            if (toy is LineToy)
            {
                return new LineToyReport();
            }

            if (toy is MeshToy)
            {
                return new MeshToyReport();
            }

            if (toy is ParaboloidToy)
            {
                return new ParaboloidToyReport();
            }

            if (toy is PlaneToy)
            {
                return new PlaneToyReport();
            }

            if (toy is PointGroupToy)
            {
                return new PointGroupToyReport();
            }

            if (toy is SlotToy)
            {
                return new SlotToyReport();
            }

            if (toy is SphereToy)
            {
                return new SphereToyReport();
            }

            if (toy is TorusToy)
            {
                return new TorusToyReport();
            }

            if (toy is Alignment alignment)
            {
                // The type patterns never match a null Behavior, so a null or unlisted behavior
                // falls through to the network check below.
                switch (alignment.Behavior)
                {
                    case AlignmentBestFit:
                        return new AlignmentBestFitReport();
                    case AlignmentCloudToCADOrMesh:
                        return new AlignmentCloudToCadOrMeshReport();
                    case AlignmentFeaturePoints:
                        return new AlignmentFeaturePointsReport();
                    case AlignmentQuickAlign:
                        return new AlignmentQuickAlignReport();
                    case AlignmentRelationship:
                        return new AlignmentRelationshipReport();
                }

                // Because this check comes after the switch, a network alignment whose behavior
                // matches one of the cases above gets that behavior's report instead.
                if (alignment is AlignmentNetwork)
                {
                    return new AlignmentNetworkReport();
                }

                // Any other alignment is reported as criteria, or gets no report at all.
                return GetCriteriaReport(toy, facade);
            }

            if (toy is GeometryConstruction)
            {
                return new ConstructionReport();
            }

            if (toy is ImageToy)
            {
                return new ImageReport();
            }

            if (toy is CrossSectionCutToy)
            {
                return new CrossSectionReport();
            }

            if (toy is DrawingToy)
            {
                // Only three-dimensional drawings take the criteria route; every other drawing
                // type gets a DrawingReport.
                if (((DrawingToyViewModel)facade.WaitForToyToBeWrapped(toy)).DrawingType == DrawingType.ThreeD)
                {
                    return GetCriteriaReport(toy, facade);
                }
                else
                {
                    return new DrawingReport();
                }
            }

            if (toy is VectorGroupToy)
            {
                return new VectorGroupToyReport();
            }

            if (toy is CloudToy)
            {
                return new CloudToyReport();
            }

            if (toy is ComparisonToy)
            {
                return new ComparisonToyReport();
            }

            if (toy is ScaleBarToy)
            {
                return new ScaleBarReport();
            }

            if (toy is CrossSectionAnalysis)
            {
                return new CrossSectionAnalysisReport();
            }

            if (toy is PointGroupMeasurement)
            {
                return new PointGroupMeasurementReport();
            }

            if (toy is Instrument)
            {
                return new InstrumentReport();
            }

            if (toy is GDTCheckToy)
            {
                return new GDTCheckReport();
            }

            // The final fallback: a toy type not listed above is reported only when its view model
            // is a criteria object.
            return GetCriteriaReport(toy, facade);
        }

        return null;
    }

    private static IReportProvider GetCriteriaReport(Toy toy, IFacade facade)
    {
        // The test runs on the view model the facade returns, not on the toy itself; if the view
        // model is not ICriteria, the method returns null.
        if (facade.ViewModelForToy(toy) is ICriteria)
        {
            return new CriteriaReport();
        }

        return null;
    }
}
