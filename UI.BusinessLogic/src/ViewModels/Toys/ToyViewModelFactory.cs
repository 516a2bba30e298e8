/*
 * Maps each domain toy object to the view model class that presents it. WrapToy is the entry
 * point: it builds the view model through CreateNewToyVm, may reset the toy's color from the
 * application's default-color settings, and then reports the new view model to the facade.
 * CreateNewToyVm picks the class by the toy's runtime type. For several types it also looks at a
 * second property, such as an alignment's behavior, a construction's behavior or the item a report
 * option refers to. Anything unmatched falls back to GenericToyViewModel. ShouldWrapToy is a
 * separate predicate that neither of the other methods calls.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Interfaces.Settings.Instruments;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.BusinessLogic.ViewModels.Toys.PlayToys;
using UI.Settings;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;
using UI.Settings.Base;

namespace UI.BusinessLogic.ViewModels.Toys
{
    /// <summary>
    /// Holds no state of its own; the only shared state read is the application settings singleton
    /// in WrapToy, plus whatever the facade returns when a report option refers to a drawing.
    /// </summary>
    public static class ToyViewModelFactory
    {
        /// <summary>
        /// Returns false for null and for ObservationBucket, ObservationXyz and WeightToyVector
        /// instances, including any derived types since `is` matches subclasses, and true for every
        /// other toy. WrapToy does not consult it, so a caller that wants this filtering must check
        /// before wrapping.
        /// </summary>
        public static bool ShouldWrapToy(Toy candidateToy)
        {
            if (candidateToy == null || candidateToy is ObservationBucket || candidateToy is ObservationXyz || candidateToy is WeightToyVector)
                return false;
            else
                return true;
        }

        public static IToyViewModel WrapToy(Toy newToy, IFacade facade)
        {
            // The view model is built first because the colorable test below looks at the view
            // model's type, not at the toy's type.
            var newVm = CreateNewToyVm(newToy, facade);

            // The test is made on the view model, but the color is written to the toy itself
            // through IObjectColor. Any toy whose view model is colorable must therefore implement
            // that interface, or the cast throws InvalidCastException. Any color already on the
            // toy is replaced by the value chosen for the toy's exact runtime type.
            if (newVm is IColorableToyViewModel)
            {
                // Some toys will specify a different color according to the DefaultColors.  Apply that here if it exists.
                ((IObjectColor)newToy).ObjectColor = OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.GetInitialColorForToyType(newToy.GetType());
            }

            // Notification comes after coloring, so the facade's handler already sees the toy with
            // its initial color. With a null facade the notification is skipped, but the view
            // model is still returned, built with a null facade.
            facade?.OnToyViewModelCreated(newVm);

            return newVm;
        }

        /// <summary>
        /// Cases are tested top to bottom and the first matching type pattern wins. A toy that is
        /// an instance of several listed types gets the view model of the earliest one, so moving a
        /// case can change which view model a toy receives. A null toy matches no type pattern and
        /// reaches the default branch, giving a GenericToyViewModel around null.
        /// </summary>
        public static IToyViewModel CreateNewToyVm(Toy newToy, IFacade facade)
        {
            switch (newToy)
            {
                case TargetToy t:
                    return new TargetToyViewModel(t, facade);
                case PointToy p:
                    return new PointToyViewModel(p, facade);
                case FrameToy frame:
                    return new FrameToyViewModel(frame, facade);
                case Alignment alignment:
                    // Every alignment uses the same toy class, and the view model is chosen by the
                    // behavior object it carries. A behavior not listed here, or a null one, gets
                    // the generic view model instead of an alignment-specific one.
                    var alBehavior = alignment.Behavior;
                    switch (alBehavior)
                    {
                        case AlignmentBestFit _:
                            return new PointsToPointsAlignmentViewModel(alignment, facade);
                        case AlignmentCloudToCADOrMesh _:
                            return new CloudToCadAlignmentViewModel(alignment, facade);
                        case AlignmentFeaturePoints _:
                            return new RpsAlignmentViewModel(alignment, facade);
                        case AlignmentFrameToFrame _:
                            return new FrameAlignmentViewModel(alignment, facade);
                        case AlignmentQuickAlign _:
                            return new QuickAlignmentViewModel(alignment, facade);
                        case AlignmentNetworkBehavior _:
                            return new NetworkAlignmentViewModel(alignment, facade);
                        case AlignmentRelationship _:
                            return new RelationshipAlignmentViewModel(alignment, facade);
                        default:
                            return new GenericToyViewModel(newToy, facade);
                    }
                case UnknownToy unknownToy:
                    return new UnknownToyViewModel(unknownToy, facade);
                case CircleToy circleToy:
                    return new CircleToyViewModel(circleToy, facade);
                case PlaneToy planeToy:
                    return new PlaneToyViewModel(planeToy, facade);
                case MeshToy meshToy:
                    return new MeshToyViewModel(meshToy, facade);
                case SphereToy sphereToy:
                    return new SphereToyViewModel(sphereToy, facade);
                case CloudToy cloudToy:
                    return new CloudToyViewModel(cloudToy, facade);
                case ScaleBarToy scaleBarToy:
                    return new ScaleBarToyViewModel(scaleBarToy, facade);
                case CloudBundle bundle:
                    return new CloudBundleViewModel(bundle, facade);
                case MeshMaker meshMaker:
                    return new MeshMakerToyViewModel(meshMaker, facade);
                case VectorGroupToy vgt:
                    return new VectorGroupToyViewModel(vgt, facade);
                case ComparisonToy cmpToy:
                    return new ComparisonToyViewModel(cmpToy, facade);
                case AutoMeasurePoints automeasToy:
                    return new AutoMeasurePointsViewModel(automeasToy, facade);
                case DriftCheck driftToy:
                    return new DriftCheckViewModel(driftToy, facade);
                case Instrument instrument:
                    // A null or empty InterfacePlugInID gives the base instrument view model. Any
                    // non-empty id gives the full InstrumentToyViewModel.
                    return string.IsNullOrEmpty(instrument.InterfacePlugInID) ? new InstrumentToyViewModelBase(instrument, facade) : new InstrumentToyViewModel(instrument, facade);
                case PointGroupToy pointGroupToy:
                    return new PointGroupToyViewModel(pointGroupToy, facade);
                case CADToy cadToy:
                    return new CadToyViewModel(cadToy, facade);
                case ConeToy coneToy:
                    return new ConeToyViewModel(coneToy, facade);
                case CylinderToy cylinderToy:
                    return new CylinderToyViewModel(cylinderToy, facade);
                case EllipseToy ellipseToy:
                    return new EllipseToyViewModel(ellipseToy, facade);
                case LinearDimensionToy linearDimensionToy:
                    return new LinearDimensionToyViewModel(linearDimensionToy, facade);
                case AngularDimensionToy angularDimensionToy:
                    return new AngularDimensionToyViewModel(angularDimensionToy, facade);
                case LineToy lineToy:
                    return new LineToyViewModel(lineToy, facade);
                case ArcToy arcToy:
                    return new ArcToyViewModel(arcToy, facade);
                case ParaboloidToy paraboloidToy:
                    return new ParaboloidToyViewModel(paraboloidToy, facade);
                case PointGroupMeasurementCycle measurementCycleToy:
                    return new PointGroupMeasurementCycleViewModel(measurementCycleToy, facade);
                case InputBucket inputBucket:
                    return new InputBucketViewModel(inputBucket, facade);
                case ReportToy reportToy:
                    return new ReportToyViewModel(reportToy, facade);
                case ReportSectionToy reportSectionToy:
                    return new ReportSectionToyViewModel(reportSectionToy, facade);
                case ReportItemToy reportItemToy:
                    return new ReportItemToyViewModel(reportItemToy, facade);
                case ReportItemOptionsToy reportItemOptionsToy:
                    // Which options view model is used depends on what the parent report item
                    // reports. If the parent is not a ReportItemToy, or it reports nothing,
                    // itemToReport is null. None of the type tests below then match, and the
                    // fallback at the end of this case is returned.
                    var itemToReport = (reportItemOptionsToy.GetParent() as ReportItemToy)?.GetItemToReport();
                    if (itemToReport is GeometryConstruction)
                        return new GeometryConstructionReportItemOptionsViewModel(reportItemOptionsToy, facade);
                    if (itemToReport is VectorGroupToy)
                        return new ReportItemOptionsDetailsAndReportingFrameToyViewModel(reportItemOptionsToy, facade);
                    if (itemToReport is ComparisonToy)
                        return new ComparsionReportItemOptionsViewModel(reportItemOptionsToy, facade);
                    if (itemToReport is DrawingToy)
                    {
                        // Unlike the other branches, this one reads existing state: it asks the
                        // facade for the view model already made for the drawing and casts it
                        // directly. It therefore needs a non-null facade, and a
                        // DrawingToyViewModel for that drawing must exist before the options toy
                        // is wrapped.
                        var drawingViewModel = (DrawingToyViewModel) facade.ViewModelForToy((DrawingToy)itemToReport);

                        // DrawingType.Drawing gets the editable page-break options; every other
                        // drawing type is treated as a template.
                        if (drawingViewModel.DrawingType == DrawingType.Drawing)
                            return new EditableReportItemOptionsPageBreakToyViewModel(reportItemOptionsToy, facade);
                        else
                            return new TemplateReportItemOptionsViewModel(reportItemOptionsToy, facade);
                    }
                    if (itemToReport is Alignment reportedAlignment)
                    {
                        // Only the QuickAlign, network and best-fit behaviors have dedicated
                        // report options. All other alignment behaviors share the page-break and
                        // reporting-frame options, as unmatched items do.
                        var reportedBehavior = reportedAlignment.Behavior;
                        switch (reportedBehavior)
                        {
                            case AlignmentQuickAlign _:
                                return new QuickAlignmentReportItemOptionsViewModel(reportItemOptionsToy, facade);
                            case AlignmentNetworkBehavior _:
                                return new NetworkAlignmentReportItemOptionsViewModel(reportItemOptionsToy, facade);
                            case AlignmentBestFit _:
                                return new PointsToPointsAlignmentReportItemOptionsViewModel(reportItemOptionsToy, facade);
                            default:
                                return new ReportItemOptionsPageBreakAndReportingFrameToyViewModel(reportItemOptionsToy, facade);
                        }
                    }
                    // Images get page-break options without the reporting-frame choice that the
                    // final fallback offers.
                    if (itemToReport is ImageToy)
                        return new ReportItemOptionsPageBreakToyViewModel(reportItemOptionsToy, facade);
                    return new ReportItemOptionsPageBreakAndReportingFrameToyViewModel(reportItemOptionsToy, facade);
                case SlotToy slotToy:
                    return new SlotToyViewModel(slotToy, facade);
                case TorusToy torusToy:
                    return new TorusToyViewModel(torusToy, facade);
                case CADFeatureToy cadFeatureToy:
                    return new CADFeatureToyViewModel(cadFeatureToy, facade);
                case CrossSectionAnalysis crossSectionAnalysisToy:
                    return new CrossSectionAnalysisToyViewModel(crossSectionAnalysisToy, facade);
                case Node node:
                    return new FolderToyViewModel(node, facade);
                case ImageToy imageToy:
                    return new ImageToyViewModel(imageToy, facade);
                // The type is written fully qualified to name it within its namespace. It is
                // tested before the CalloutRegionalValueToy and CalloutToy cases, so a toy that
                // also matches those is caught here first.
                case GARSALIA.Data.Metrology.MetrologyBuilding_Toys.CrossSectionCalloutRegionalValueToy crossSectionCalloutRegionalValueToy:
                    return new CrossSectionRegionalCalloutToyViewModel(crossSectionCalloutRegionalValueToy, facade);
                case CalloutRegionalValueToy calloutRegionalValueToy:
                    return new CalloutRegionalValueToyViewModel(calloutRegionalValueToy, facade);
                case CalloutToy calloutToy:
                    return new PointReducibleCalloutViewModel(calloutToy, facade);
                case GeometryConstruction gc:
                    // A static test on SurfaceComparisonPointViewModel decides whether this
                    // geometry construction is shown as a surface comparison point; otherwise the
                    // general geometry construction view model is used. This case sits before the
                    // Construction case, so a geometry construction that is also a Construction
                    // never reaches the behavior switch.
                    if (SurfaceComparisonPointViewModel.IsSurfaceComparisonPoint(gc))
                        return new SurfaceComparisonPointViewModel(gc, facade);
                    return new GeometryConstructionToyViewModel(gc, facade);
                case Construction c:
                    // Constructions choose by the behavior returned from GetActualBehavior.
                    // Unlisted behaviors, including null, fall back to ConstructionToyViewModel.
                    var actualBehavior = c.GetActualBehavior();
                    switch (actualBehavior)
                    {
                        case FrameWizardBehavior _:
                            return new FrameConstructionViewModel(c, facade);
                        case DimensionBehaviorLength _:
                            return new LinearDimensionConstructionViewModel(c, facade);
                        case DimensionBehaviorAngle _:
                            return new AngularDimensionConstructionViewModel(c, facade);
                        case PointGroupBehavior _:
                            return new PointProjectorViewModel(c, facade);
                        default:
                            return new ConstructionToyViewModel(c, facade);
                    }
                case CircularPatternDimensionToy circularPattern:
                    return new CircularPatternDimensionToyViewModel(circularPattern, facade);
                case EmbeddedFileToy embeddedFileToy:
                    return new EmbeddedFileToyViewModel(embeddedFileToy, facade);
                case GDTCheckToy gdtCheckToy:
                    return new GDTCheckToyViewModel(gdtCheckToy, facade);
                case GeometryConstructionGDTBucket gdtBucket:
                    return new GeometryConstructionGDTBucketViewModel(gdtBucket, facade);
                case DrawingToy drawingToy:
                    return new DrawingToyViewModel(drawingToy, facade);
                case DrawingCallout drawingCallout:
                    // A callout placed on a drawing picks its view model by the callout toy it
                    // shows. A regional value callout gets the regional variant; any other callout
                    // toy, or none, gets the plain one.
                    if (drawingCallout.GetCalloutToy() is CalloutRegionalValueToy)
                        return new DrawingRegionalCalloutToyViewModel(drawingCallout, facade);
                    else
                        return new DrawingCalloutToyViewModel(drawingCallout, facade);
                case DrawingTable drawingTable:
                    return new DrawingTableToyViewModel(drawingTable, facade);
                case DrawingColorBar colorBar:
                    return new DrawingColorBarToyViewModel(colorBar, facade);
                case DrawingAnnotation drawingAnnotation:
                    // AnnotationType is held as an int, so the enum value is cast for the
                    // comparison. Only ContentRegion gets the content region view model; every
                    // other value gets the general annotation view model.
                    if (drawingAnnotation.AnnotationType == (int)UI.Interfaces.Reports.AnnotationType.ContentRegion)
                        return new DrawingContentRegionViewModel(drawingAnnotation, facade);
                    else
                        return new DrawingAnnotationToyViewModel(drawingAnnotation, facade);
                case DrawingGraphicalView drawingGraphicalView:
                    return new DrawingGraphicalViewToyViewModel(drawingGraphicalView, facade);
                case DrawingCrossSectionGraphicalView drawingCsCutView:
                    return new DrawingCrossSectionGraphicalViewToyViewModel(drawingCsCutView, facade);
                case DrawingImage drawingImage:
                    return new DrawingImageToyViewModel(drawingImage, facade);
                // DrawingItemWithToy and DrawingItemBase are tested after the other drawing cases.
                // They only catch drawing items that none of the earlier, more specific cases
                // matched.
                case DrawingItemWithToy drawingItemWithToy:
                    return new DrawingItemWithToyViewModel(drawingItemWithToy, facade);
                case DrawingItemBase drawingItemBase:
                    return new DrawingItemBaseToyViewModel(drawingItemBase, facade);
                case CrossSectionCutToy csc:
                    return new CrossSectionCutToyViewModel(csc, facade);
                case PatternToy patternToy:
                    return new PatternToyViewModel(patternToy, facade);
                case DataFieldsToy dataFieldsToy:
                    return new DataFieldsToyViewModel(dataFieldsToy, facade);

                // Each play step type maps one-to-one to its own view model. Some of these types
                // are written fully qualified to select them from their namespace.
                case PlayInstruction playInstruction:
                    return new PlayInstructionViewModel(playInstruction, facade);
                case PlayMeasurementTarget playMeasurementTarget:
                    return new PlayMeasurementTargetViewModel(playMeasurementTarget, facade);
                case PlayReport playReport:
                    return new PlayReportViewModel(playReport, facade);
                case GARSALIA.Data.Metrology.Play_Toys.PlaySaveReport playSaveReport:
                    return new PlaySaveReportViewModel(playSaveReport, facade);
                case PlayWatchWindow playWatchWindow:
                    return new PlayWatchWindowViewModel(playWatchWindow, facade);
                case WatchWindowToy watchWindow:
                    return new WatchWindowToyViewModel(watchWindow, facade);
                case PlayAlignment playAlignment:
                    return new PlayAlignmentViewModel(playAlignment, facade);
                case PlayInstrumentConnection playInstrumentConnection:
                    return new PlayInstrumentConnectionViewModel(playInstrumentConnection, facade);
                case GARSALIA.Data.Metrology.Play_Toys.PlayFrozenState play_frozenState:
                    return new PlayFrozenStateViewModel(play_frozenState, facade);
                case PlayJumpInstrument jump:
                    return new PlayJumpInstrumentViewModel(jump, facade);
                case GARSALIA.Data.Metrology.Play_Toys.PlaySetProbe play_setProbe:
                    return new PlaySetProbeViewModel(play_setProbe, facade);
                case GARSALIA.Data.Metrology.Play_Toys.PlaySetTooling play_setTooling:
                    return new PlaySetToolingViewModel(play_setTooling, facade);
                // Any toy type not listed above, including null, gets the generic view model. A
                // toy type without its own case is still wrapped, just without type-specific
                // behavior.
                default:
                    return new GenericToyViewModel(newToy, facade);
            }
        }
    }
}
