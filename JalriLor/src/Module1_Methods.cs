/*
 * Unloads a dynamically loaded native library and provides small interop helpers around it.
 * UnloadLibrary first calls ResetFunctionPointers to return the stored entry-point fields to their
 * default values. It then passes the handle held in fry to FreeLibrary and clears that handle. The
 * two import-progress methods share static state on ExchangeCADImporter: SetImportTotalSize stores
 * the denominator that ReportImportProgress later divides by, and a listener that stops running
 * causes the cancel flag to be set. The other helpers read the first eight bytes of a native
 * layout block as an address, or forward the same block under two layout types to other Module1
 * methods.
 */
using System.Runtime.InteropServices;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.CAD;
using System.Security.Cryptography;

unsafe partial class Module1
{
    /// <summary>
    /// Sets each entry-point field named below back to its default value, which is null for any
    /// pointer or reference type. UnloadLibrary calls this before freeing the library, so none of
    /// these fields still holds an address into a module that is about to be released. A later load
    /// has to assign the fields again before any of them can be called.
    /// </summary>
    internal static void ResetFunctionPointers()
    {
        // Each assignment is independent of the others, so the order of this list has no effect. A
        // field added to the binding needs its own line here, or it will keep its value across an
        // unload.
        Module1.A3DAsmModelFileLoadFromFile = default;
        Module1.A3DAsmModelFileLoadFromPrcStream = default;
        Module1.A3DRWParamsPrcReadHelperFree = default;
        Module1.A3DAsmModelFileLoadFromPrcFile = default;
        Module1.A3DGet3DPDFStreams = default;
        Module1.A3DAsmModelFileExportToPrcFile = default;
        Module1.A3DRWParamsPrcWriteHelperFree = default;
        Module1.A3DAsmModelFileExportToU3DFile = default;
        Module1.A3DAsmModelFileExportToStepFile = default;
        Module1.A3DAsmModelFileExportToJTFile = default;
        Module1.A3DAsmModelFileExportToVrmlFile = default;
        Module1.A3DAsmModelFileExportToIgesFile = default;
        Module1.A3DAsmModelFileExportToStlFile = default;
        Module1.A3DAsmModelFileExportTo3mfFile = default;
        Module1.A3DAsmModelFileExportToXMLFile = default;
        Module1.A3DAsmModelFileExportToObjFile = default;
        Module1.A3DAsmModelFileExportToFbxFile = default;
        // The curve and surface evaluation entries are cleared in the same way as the file
        // entries. Any geometry query made through these fields therefore has to finish before
        // UnloadLibrary runs.
        Module1.A3DCrvGetInterval = default;
        Module1.A3DCrvEvaluate = default;
        Module1.A3DCrvEvaluatePointAndNormal = default;
        Module1.A3DCrvIsPeriodic = default;
        Module1.A3DSrfGetDomain = default;
        Module1.A3DSurfEvaluate = default;
        Module1.A3DSurfIsDegenerated = default;
        Module1.A3DSurfIsPeriodic = default;
        Module1.A3DSurfIsG1Continuous = default;
        Module1.A3DGetCurveAsAnalytic = default;
        Module1.A3DSimplifyCurveWithAnalytics = default;
        Module1.A3DGetCurveAsAnalyticFromCoEdge = default;
        Module1.A3DSimplifyCurveWithAnalyticsFromCoEdge = default;
        Module1.A3DGetSurfaceAsAnalytic = default;
        Module1.A3DSimplifySurfaceWithAnalytics = default;
        Module1.A3DCrvProjectPoint = default;
        Module1.A3DSurfProjectPoint = default;
        Module1.A3DCrvLocalProjectPoint = default;
        Module1.A3DSurfLocalProjectPoint = default;
        Module1.A3DSurfEvaluateNormal = default;
        Module1.A3DSewBrep = default;
        Module1.A3DAsmModelFileSew = default;
        Module1.A3DFaceUVPointInsideManagerCreate = default;
        Module1.A3DFaceUVPointInsideManagerDelete = default;
        Module1.A3DFaceUVPointInside = default;
        Module1.A3DProjectPointCloud = default;
        Module1.A3DProjectPointCloudManagerCreateFromRI = default;
        Module1.A3DProjectPointCloudManagerCreateFromModelFile = default;
        Module1.A3DProjectPointCloudManagerDelete = default;
        Module1.A3DProjectPointCloud2 = default;
        Module1.A3DComputePlanarSectionOnRepresentationItem = default;
        Module1.A3DComputePlanarSectionOnModelFile = default;
        Module1.A3DCurveLength = default;
        Module1.A3DCompareFaces = default;
        Module1.A3DCompareFacesInBrepModels = default;
        Module1.A3DCutWithMultiPlanarSectionOnRepresentationItems = default;
        Module1.A3DCutWithMultiPlanarSectionOnModelFile = default;
        Module1.A3DComputeOrthoHLROnRepresentationItems = default;
        Module1.A3DComputeOrthoHLROnModelFile = default;
        Module1.A3DComputeOrthoHLROnModelFile2 = default;
        Module1.A3DComputeOrthoHLROnModelFile3 = default;
        Module1.A3DHLRRepresentationItemGet = default;
        Module1.A3DDllActivateXMLTrace = default;
        Module1.A3DXmlParsing = default;
        Module1.A3DCollisionCompute = default;
        // A3DDllInitialize, A3DDllTerminate and A3DDllIsInitialized are reset here along with
        // everything else. Any terminate call through these fields must therefore be made before
        // UnloadLibrary, because after this point the fields hold only their default value.
        Module1.A3DDllInitialize = default;
        Module1.A3DDisableHandleSIGSEGV = default;
        Module1.A3DEnableHandleSIGSEGV = default;
        Module1.A3DDllTerminate = default;
        Module1.A3DDllGetVersion = default;
        Module1.A3DDllIsInitialized = default;
        // Clearing the callback-setter fields only changes the fields themselves. It does not undo
        // any callback the library was given through them earlier.
        Module1.A3DDllSetCallbacksMemory = default;
        Module1.A3DDllSetCallbacksReport = default;
        Module1.A3DDllSetCallbackAPITrace = default;
        Module1.A3DDllSetCallbacksProgress = default;
        Module1.A3DDrawInitCallbacks = default;
        Module1.A3DDraw = default;
        Module1.A3DDrawRepresentationItem = default;
        Module1.A3DDrawMarkup = default;
        Module1.A3DDrawGetBoundingBox = default;
        Module1.A3DDrawingModelGet = default;
        Module1.A3DDrawingModelCreate = default;
        Module1.A3DDrawingSheetFormatGet = default;
        Module1.A3DDrawingSheetFormatCreate = default;
        Module1.A3DDrawingSheetGet = default;
        Module1.A3DDrawingSheetCreate = default;
        Module1.A3DDrawingClipFrameGet = default;
        Module1.A3DDrawingClipFrameCreate = default;
        Module1.A3DDrawingViewGet = default;
        Module1.A3DDrawingViewCreate = default;
        Module1.A3DDrawingBlockBasicGet = default;
        Module1.A3DDrawingBlockBasicCreate = default;
        Module1.A3DDrawingBlockOperatorGet = default;
        Module1.A3DDrawingBlockOperatorCreate = default;
        Module1.A3DDrawingBlockPushMiscCascadedAttributes = default;
        Module1.A3DDrawingCurveGet = default;
        Module1.A3DDrawingCurveCreate = default;
        Module1.A3DDrawingFilledAreaGet = default;
        Module1.A3DDrawingFilledAreaCreate = default;
        Module1.A3DDrawingPictureGet = default;
        Module1.A3DDrawingPictureCreate = default;
        Module1.A3DDrawingVerticesGet = default;
        Module1.A3DDrawingVerticesCreate = default;
        Module1.A3DFRMFeatureTreeGet = default;
        Module1.A3DFRMParameterGet = default;
        Module1.A3DFRMStringDataGet = default;
        Module1.A3DFRMDoubleDataGet = default;
        Module1.A3DFRMIntegerDataGet = default;
        Module1.A3DFRMEnumDataGet = default;
        Module1.A3DFRMFeatureLinkedItemGet = default;
        Module1.A3DFRMFeatureGet = default;
        Module1.A3DFRMFeatureGetTypeAsString = default;
        Module1.A3DFRMGetSpecificNodes = default;
        Module1.A3DAsmPartDefinitionFeatureTreesGet = default;
        Module1.A3DFRMFeatureGeomEntitiesExtract = default;
        Module1.A3DCrvNurbsGet = default;
        Module1.A3DCrvNurbsCreate = default;
        Module1.A3DCrvBaseGetAsNurbs = default;
        Module1.A3DCrvLineGet = default;
        Module1.A3DCrvLineCreate = default;
        Module1.A3DCrvCircleGet = default;
        Module1.A3DCrvCircleCreate = default;
        Module1.A3DCrvEllipseGet = default;
        Module1.A3DCrvEllipseCreate = default;
        Module1.A3DCrvParabolaGet = default;
        Module1.A3DCrvParabolaCreate = default;
        Module1.A3DCrvHyperbolaGet = default;
        Module1.A3DCrvHyperbolaCreate = default;
        Module1.A3DCrvPolyLineGet = default;
        Module1.A3DCrvPolyLineCreate = default;
        Module1.A3DCrvCompositeGet = default;
        Module1.A3DCrvCompositeCreate = default;
        Module1.A3DCrvEquationGet = default;
        Module1.A3DCrvEquationCreate = default;
        Module1.A3DCrvTransformGet = default;
        Module1.A3DCrvTransformCreate = default;
        Module1.A3DCrvOnSurfGet = default;
        Module1.A3DCrvOnSurfCreate = default;
        Module1.A3DCrvOffsetGet = default;
        Module1.A3DCrvOffsetCreate = default;
        Module1.A3DCrvHelixGet = default;
        Module1.A3DCrvHelixCreate = default;
        Module1.A3DCrvIntersectionGet = default;
        Module1.A3DCrvIntersectionCreate = default;
        Module1.A3DCrvBlend02BoundaryGet = default;
        Module1.A3DCrvBlend02BoundaryCreate = default;
        Module1.A3DSurfNurbsGet = default;
        Module1.A3DSurfNurbsCreate = default;
        Module1.A3DSurfBaseGetAsNurbs = default;
        Module1.A3DSurfSphereGet = default;
        Module1.A3DSurfSphereCreate = default;
        Module1.A3DSurfCylinderGet = default;
        Module1.A3DSurfCylinderCreate = default;
        Module1.A3DSurfTorusGet = default;
        Module1.A3DSurfTorusCreate = default;
        Module1.A3DSurfRevolutionGet = default;
        Module1.A3DSurfRevolutionCreate = default;
        Module1.A3DSurfExtrusionGet = default;
        Module1.A3DSurfExtrusionCreate = default;
        Module1.A3DSurfOffsetGet = default;
        Module1.A3DSurfOffsetCreate = default;
        Module1.A3DSurfPlaneGet = default;
        Module1.A3DSurfPlaneCreate = default;
        Module1.A3DSurfBlend01Get = default;
        Module1.A3DSurfBlend01Create = default;
        Module1.A3DSurfBlend02Get = default;
        Module1.A3DSurfBlend02Create = default;
        Module1.A3DSurfBlend03Get = default;
        Module1.A3DSurfBlend03Create = default;
        Module1.A3DSurfConeGet = default;
        Module1.A3DSurfConeCreate = default;
        Module1.A3DSurfCylindricalGet = default;
        Module1.A3DSurfCylindricalCreate = default;
        Module1.A3DSurfRuledGet = default;
        Module1.A3DSurfRuledCreate = default;
        Module1.A3DSurfPipeGet = default;
        Module1.A3DSurfPipeCreate = default;
        Module1.A3DSurfTransformGet = default;
        Module1.A3DSurfTransformCreate = default;
        Module1.A3DSurfFromCurvesGet = default;
        Module1.A3DSurfFromCurvesCreate = default;
        Module1.A3DGlobalGetPointer = default;
        Module1.A3DGlobalGet = default;
        Module1.A3DGlobalIsMaterialTexture = default;
        Module1.A3DGlobalGetFillPatternType = default;
        Module1.A3DGraphicsGet = default;
        Module1.A3DGraphicsCreate = default;
        Module1.A3DGlobalGetGraphStyleData = default;
        Module1.A3DGlobalInsertGraphStyle = default;
        Module1.A3DGlobalGetGraphRgbColorData = default;
        Module1.A3DGlobalInsertGraphRgbColor = default;
        Module1.A3DGlobalGetGraphLinePatternData = default;
        Module1.A3DGlobalInsertGraphLinePattern = default;
        Module1.A3DGlobalGetGraphMaterialData = default;
        Module1.A3DGlobalInsertGraphMaterial = default;
        Module1.A3DGlobalGetGraphPictureData = default;
        Module1.A3DGlobalInsertGraphPicture = default;
        Module1.A3DGlobalGetGraphDottingPatternData = default;
        Module1.A3DGlobalInsertGraphDottingPattern = default;
        Module1.A3DGlobalGetGraphHatchingPatternData = default;
        Module1.A3DGlobalInsertGraphHatchingPattern = default;
        Module1.A3DGlobalGetGraphSolidPatternData = default;
        Module1.A3DGlobalInsertGraphSolidPattern = default;
        Module1.A3DGlobalGetGraphVPicturePatternData = default;
        Module1.A3DGlobalInsertGraphVPicturePattern = default;
        Module1.A3DGraphCameraGet = default;
        Module1.A3DGraphCameraCreate = default;
        Module1.A3DGraphAmbientLightGet = default;
        Module1.A3DGraphAmbientLightCreate = default;
        Module1.A3DGraphPointLightGet = default;
        Module1.A3DGraphPointLightCreate = default;
        Module1.A3DGraphSpotLightGet = default;
        Module1.A3DGraphSpotLightCreate = default;
        Module1.A3DGraphDirectionalLightGet = default;
        Module1.A3DGraphDirectionalLightCreate = default;
        Module1.A3DGraphSceneDisplayParametersGet = default;
        Module1.A3DGraphSceneDisplayParametersCreate = default;
        Module1.A3DMiscCascadedAttributesCreate = default;
        Module1.A3DMiscCascadedAttributesDelete = default;
        Module1.A3DMiscCascadedAttributesGet = default;
        Module1.A3DMiscCascadedAttributesPush = default;
        Module1.A3DMiscCascadedAttributesPushTessFace = default;
        Module1.A3DMiscCascadedAttributesEntityReferencePush = default;
        Module1.A3DMiscPointerFromIndexGet = default;
        Module1.A3DMiscRootBaseInsertAttribute = default;
        Module1.A3DLicPutUnifiedLicense = default;
        Module1.A3DMkpLeaderGet = default;
        Module1.A3DMkpLeaderCreate = default;
        Module1.A3DMkpAnnotationItemGet = default;
        Module1.A3DMkpAnnotationItemCreate = default;
        Module1.A3DMkpAnnotationSetGet = default;
        Module1.A3DMkpAnnotationSetCreate = default;
        Module1.A3DMkpAnnotationReferenceGet = default;
        Module1.A3DMkpAnnotationReferenceCreate = default;
        Module1.A3DMkpViewGet = default;
        Module1.A3DMkpViewCreate = default;
        Module1.A3DMkpViewGetFlags = default;
        Module1.A3DMiscMarkupLinkedItemGet = default;
        Module1.A3DMiscMarkupLinkedItemCreate = default;
        Module1.A3DMkpMarkupGet = default;
        Module1.A3DMkpMarkupCreate = default;
        Module1.A3DMkpLinkForMarkupReferenceGet = default;
        Module1.A3DMkpLinkForAdditionalMarkupReferenceGet = default;
        Module1.A3DMkpRTFFieldCreate = default;
        Module1.A3DMkpRTFInit = default;
        Module1.A3DMkpRTFFieldGet = default;
        Module1.A3DMkpRTFGetField = default;
        Module1.A3DMkpRTFFieldDelete = default;
        Module1.A3DMkpRTFDelete = default;
        Module1.A3DGlobalFontKeyGet = default;
        Module1.A3DGlobalFontTextBoxGet = default;
        Module1.A3DGlobalFontTextBoxAndScaleGet = default;
        Module1.A3DGlobalFontKeyCreate = default;
        Module1.A3DGlobalFontTextTessellationGet = default;
        Module1.A3DMDTextPropertiesGet = default;
        Module1.A3DMarkupDefinitionGet = default;
        Module1.A3DMarkupPositionIsScreenLocation = default;
        Module1.A3DMDDimensionValueFormatGet = default;
        Module1.A3DMDDimensionSimpleToleranceFormatGet = default;
        Module1.A3DMDDimensionCombinedToleranceFormatGet = default;
        Module1.A3DMDDimensionValueGet = default;
        Module1.A3DMDDimensionSecondPartGet = default;
        Module1.A3DMDDimensionForeshortenedGet = default;
        Module1.A3DMDDimensionLineSymbolGet = default;
        Module1.A3DMDDimensionLineGet = default;
        Module1.A3DMDDimensionFunnelGet = default;
        Module1.A3DMDDimensionExtremityGet = default;
        Module1.A3DMDDimensionExtentionLineGet = default;
        Module1.A3DMarkupDimensionGet = default;
        Module1.A3DMDPosition3DGet = default;
        Module1.A3DMDPosition2DGet = default;
        Module1.A3DMDPositionReferenceGet = default;
        Module1.A3DMDLeaderSymbolGet = default;
        Module1.A3DMDMarkupLeaderStubGet = default;
        Module1.A3DMDLeaderDefinitionGet = default;
        Module1.A3DMarkupRoughnessGet = default;
        Module1.A3DMarkupBalloonGet = default;
        Module1.A3DMarkupFastenerGet = default;
        Module1.A3DMarkupLocatorGet = default;
        Module1.A3DMarkupMeasurementPointGet = default;
        Module1.A3DMDTextPositionGet = default;
        Module1.A3DMarkupTextGet = default;
        Module1.A3DMarkupCoordinateGet = default;
        Module1.A3DMarkupRichTextGet = default;
        Module1.A3DMarkupDatumGet = default;
        Module1.A3DMDFCFDraftingRowGet = default;
        Module1.A3DMDFCValueGet = default;
        Module1.A3DMDFCTolerancePerUnitGet = default;
        Module1.A3DMDFCProjectedZoneGet = default;
        Module1.A3DMDFCFToleranceValueGet = default;
        Module1.A3DMDFCFRowDatumGet = default;
        Module1.A3DMDFCFDrawingRowGet = default;
        Module1.A3DMDFCFSemanticRowGet = default;
        Module1.A3DMDFCFIndicatorGet = default;
        Module1.A3DMDFeatureControlFrameGet = default;
        Module1.A3DMDSemanticFeatureControlFrameGet = default;
        Module1.A3DMDToleranceSizeGet = default;
        Module1.A3DMDToleranceSizeValueGet = default;
        Module1.A3DMarkupGDTGet = default;
        Module1.A3DMarkupSpotWeldingGet = default;
        Module1.A3DMarkupLineWeldingGet = default;
        Module1.A3DMathFct1DPolynomGet = default;
        Module1.A3DMathFct1DPolynomCreate = default;
        Module1.A3DMathFct1DTrigonometricGet = default;
        Module1.A3DMathFct1DTrigonometricCreate = default;
        Module1.A3DMathFct1DFractionGet = default;
        Module1.A3DMathFct1DFractionCreate = default;
        Module1.A3DMathFct1DArctanCosGet = default;
        Module1.A3DMathFct1DArctanCosCreate = default;
        Module1.A3DMathFct1DCombinationGet = default;
        Module1.A3DMathFct1DCombinationCreate = default;
        Module1.A3DMathFct3DLinearGet = default;
        Module1.A3DMathFct3DLinearCreate = default;
        Module1.A3DMathFct3DNonLinearGet = default;
        Module1.A3DMathFct3DNonLinearCreate = default;
        Module1.A3DMiscGeneralTransformationGet = default;
        Module1.A3DMiscGeneralTransformationCreate = default;
        Module1.A3DMiscCartesianTransformationGet = default;
        Module1.A3DMiscCartesianTransformationCreate = default;
        Module1.A3DMiscEntityReferenceGet = default;
        Module1.A3DMiscEntityReferenceCreate = default;
        Module1.A3DMiscEntityReferenceSet = default;
        Module1.A3DMiscReferenceOnTopologyGet = default;
        Module1.A3DMiscReferenceOnTessGet = default;
        Module1.A3DMiscReferenceOnTessCreate = default;
        Module1.A3DMiscReferenceOnTopologyCreate = default;
        Module1.A3DMiscReferenceOnCsysItemGet = default;
        Module1.A3DMiscReferenceOnCsysItemCreate = default;
        Module1.A3DMiscUTF8ToUnicode = default;
        Module1.A3DMiscUnicodeToUTF8 = default;
        Module1.A3DMiscUTF8ToUTF16 = default;
        Module1.A3DMiscUTF16ToUTF8 = default;
        // After this reset, error and entity-type text can no longer be obtained through these
        // fields. Messages needed for reporting must be fetched before the unload.
        Module1.A3DMiscGetErrorMsg = default;
        Module1.A3DMiscGetEntityTypeMsg = default;
        Module1.A3DMiscGetMaterialProperties = default;
        Module1.A3DMiscGetBoundingBox = default;
        Module1.A3DMiscComputeBoundingBox = default;
        Module1.A3DGetFileFormat = default;
        Module1.A3DCheckFileFormat = default;
        Module1.A3DExtractFileThumbnail = default;
        Module1.A3DGetFileInformation = default;
        Module1.A3DAsmGetFilesPathFromModelFile = default;
        Module1.A3DAsmGetFilesContextsFromModelFile = default;
        Module1.A3DFileContextDelete = default;
        Module1.A3DAsmModelFileLoadFromPRCFiles = default;
        Module1.A3DAsmModelFileLoadFromMultiplePrcFile = default;
        Module1.A3DAsmModelFileExportToParasolidFile = default;
        Module1.A3DChainedBufferFree = default;
        Module1.A3DAsmModelFileExportToParasolidBuffer = default;
        Module1.A3DRepresentationItemExportToParasolidFile = default;
        Module1.A3DRepresentationItemExportToParasolidBuffer = default;
        Module1.A3DAsmModelFileTranslateToPkParts = default;
        Module1.A3DRepresentationItemTranslateToPkParts = default;
        Module1.A3DRepresentationItemsTranslateToPkPartsMultiProcess = default;
        Module1.A3DHealPkParts = default;
        Module1.A3DMiscPKMapperGetPKEntitiesFromA3DEntity = default;
        Module1.A3DMiscPKMapperGetA3DEntitiesFromPKEntity = default;
        Module1.A3DAsmModelFileExportToParasolidFileWithMapper = default;
        Module1.A3DPkPartsTranslateToA3DAsmModelFile = default;
        Module1.A3DAsmModelFileExportToParasolidBufferWithMapper = default;
        Module1.A3DAsmModelFileExportToPrcStream = default;
        Module1.A3DAsmModelFileExportToAcisFile = default;
        Module1.A3DAsmModelFileExportToAcisBuffer = default;
        Module1.A3DRepresentationItemExportToAcisBuffer = default;
        Module1.A3DAsmModelFileLoadFromXMLFile = default;
        Module1.A3DAsmModelFileLoadFromXMLStream = default;
        Module1.A3DRiRepresentationItemGet = default;
        Module1.A3DRiRepresentationItemSet = default;
        Module1.A3DRiRepresentationItemDeepCopy = default;
        Module1.A3DRiRepresentationItemComputeTessellation = default;
        Module1.A3DRiReleaseTessellation = default;
        Module1.A3DRiRepresentationItemEditCoordinateSystem = default;
        Module1.A3DRiSetGet = default;
        Module1.A3DRiSetCreate = default;
        Module1.A3DRiSetEdit = default;
        Module1.A3DRiPointSetGet = default;
        Module1.A3DRiPointSetCreate = default;
        Module1.A3DRiPointSetEdit = default;
        Module1.A3DRiDirectionGet = default;
        Module1.A3DRiDirectionCreate = default;
        Module1.A3DRiDirectionEdit = default;
        Module1.A3DRiCoordinateSystemGet = default;
        Module1.A3DRiCoordinateSystemCreate = default;
        Module1.A3DRiCoordinateSystemEdit = default;
        Module1.A3DRiCurveGet = default;
        Module1.A3DRiCurveCreate = default;
        Module1.A3DRiCurveEdit = default;
        Module1.A3DRiCurveSupportGet = default;
        Module1.A3DRiPlaneGet = default;
        Module1.A3DRiPlaneCreate = default;
        Module1.A3DRiPlaneEdit = default;
        Module1.A3DRiPlaneSupportGet = default;
        Module1.A3DRiBrepModelGet = default;
        Module1.A3DRiBrepModelCreate = default;
        Module1.A3DRiBrepModelEdit = default;
        Module1.A3DRiPolyBrepModelGet = default;
        Module1.A3DRiPolyBrepModelCreate = default;
        Module1.A3DRiPolyBrepModelEdit = default;
        Module1.A3DRiPolyWireGet = default;
        Module1.A3DRiPolyWireCreate = default;
        Module1.A3DEntityGetType = default;
        Module1.A3DEntityIsBaseWithGraphicsType = default;
        Module1.A3DEntityIsBaseType = default;
        Module1.A3DRootBaseGet = default;
        Module1.A3DRootBaseSet = default;
        Module1.A3DRootBaseAttributeRemoveAll = default;
        Module1.A3DRootBaseAttributeRemove = default;
        Module1.A3DRootBaseAttributeRemoveAt = default;
        Module1.A3DRootBaseAttributeAppend = default;
        Module1.A3DRootBaseAttributeAdd = default;
        Module1.A3DRootBaseWithGraphicsGet = default;
        Module1.A3DRootBaseWithGraphicsSet = default;
        Module1.A3DMiscAttributeGet = default;
        Module1.A3DMiscAttributeCreate = default;
        Module1.A3DGlobalGetUnit = default;
        Module1.A3DGlobalGetUnitData = default;
        Module1.A3DAsmModelFileGet = default;
        Module1.A3DAsmModelFileCreate = default;
        // The model-file delete entry is cleared here too. Native model files created through this
        // binding therefore have to be deleted before UnloadLibrary, while the field still holds
        // its address.
        Module1.A3DAsmModelFileDelete = default;
        Module1.A3DAsmModelFileUnloadParts = default;
        Module1.A3DAsmModelFileGetUnit = default;
        Module1.A3DAsmProductOccurrenceGet = default;
        Module1.A3DAsmProductOccurrenceCreate = default;
        Module1.A3DAsmProductOccurrenceSetProductPrototype = default;
        Module1.A3DAsmProductOccurrenceUnload = default;
        Module1.A3DAsmProductOccurrenceGetFilePathName = default;
        Module1.A3DAsmProductOccurrenceGetOriginalFilePathName = default;
        Module1.A3DAsmProductOccurrenceAddView = default;
        Module1.A3DAsmProductOccurrenceEdit = default;
        Module1.A3DAsmProductOccurrenceDeepCopy = default;
        Module1.A3DAsmProductOccurrenceGetFather = default;
        Module1.A3DAsmProductOccurrenceGetSLW = default;
        Module1.A3DAsmProductOccurrenceGetCat = default;
        Module1.A3DAsmProductOccurrenceGetCV5 = default;
        Module1.A3DAsmProductOccurrenceGetUg = default;
        Module1.A3DAsmProductOccurrenceGetProe = default;
        Module1.A3DAsmProductOccurrenceGetInv = default;
        Module1.A3DAsmProductOccurrenceGetJT = default;
        Module1.A3DAsmProductOccurrenceGetLayerList = default;
        Module1.A3DAsmProductOccurrenceGetIdentifier = default;
        Module1.A3DAsmPartDefinitionGet = default;
        Module1.A3DAsmPartDefinitionCreate = default;
        Module1.A3DDrawingGetReferencesList = default;
        Module1.A3DAsmPartDefinitionAddView = default;
        Module1.A3DAsmPartDefinitionEdit = default;
        Module1.A3DAsmFilterGet = default;
        Module1.A3DAsmFilterCreate = default;
        Module1.A3DAsmGetFixedComponents = default;
        Module1.A3DAsmGetFixedTogetherComponents = default;
        Module1.A3DAsmGetFlexibleComponents = default;
        Module1.A3DTessBaseGet = default;
        Module1.A3DTessBaseSet = default;
        Module1.A3DTessBaseSetNoHash = default;
        Module1.A3DTess3DGet = default;
        Module1.A3DTess3DCreate = default;
        Module1.A3DTess3DWireGet = default;
        Module1.A3DTess3DWireCreate = default;
        Module1.A3DTessMarkupGet = default;
        Module1.A3DTessMarkupCreate = default;
        Module1.A3DGraphTextureTransformationGet = default;
        Module1.A3DGraphTextureTransformationCreate = default;
        Module1.A3DGlobalGetGraphTextureDefinitionData = default;
        Module1.A3DGlobalInsertGraphTextureDefinition = default;
        Module1.A3DGlobalGetGraphTextureApplicationData = default;
        Module1.A3DGlobalInsertGraphTextureApplication = default;
        Module1.A3DCopyAndAdaptBrepModel = default;
        Module1.A3DCopyAndAdaptBrepModelAdvanced = default;
        Module1.A3DAdaptAndReplaceAllBrepInModelFile = default;
        Module1.A3DAdaptAndReplaceAllBrepInModelFileAdvanced = default;
        // A3DEntityDelete is reset like the rest, so entity deletion through this field is only
        // possible before the unload begins.
        Module1.A3DEntityDelete = default;
        Module1.A3DEntityGetPDFNodeIdFromWrite = default;
        Module1.A3DEntityGetPDFNodeIdFromRead = default;
        Module1.A3DTopoItemOwnersManagerGet = default;
        Module1.A3DTopoItemOwnersGet = default;
        Module1.A3DComputePhysicalProperties = default;
        Module1.A3DComputeFaceArea = default;
        Module1.A3DComputePolyBrepPhysicalProperties = default;
        Module1.A3DComputeModelFilePhysicalProperties = default;
        Module1.A3DSimplifyModelFileCurveAndSurfaceAsAnalytic = default;
        Module1.A3DSimplifyModelFileWithAnalytics = default;
        Module1.A3DTopoBodyGet = default;
        Module1.A3DTopoBodySet = default;
        Module1.A3DTopoContextGet = default;
        Module1.A3DTopoContextCreate = default;
        Module1.A3DTopoSingleWireBodyGet = default;
        Module1.A3DTopoSingleWireBodyCreate = default;
        Module1.A3DTopoBrepDataGet = default;
        Module1.A3DTopoBrepDataCreate = default;
        Module1.A3DTopoBrepDataGetFaces = default;
        Module1.A3DTopoBrepDataGetEdges = default;
        Module1.A3DTopoConnexGet = default;
        Module1.A3DTopoConnexCreate = default;
        Module1.A3DTopoShellGet = default;
        Module1.A3DTopoShellCreate = default;
        Module1.A3DTopoFaceGet = default;
        Module1.A3DTopoFaceCreate = default;
        Module1.A3DTopoFaceGetShellAndOrientation = default;
        Module1.A3DTopoFaceGetShell = default;
        Module1.A3DTopoLoopGet = default;
        Module1.A3DTopoLoopCreate = default;
        Module1.A3DTopoLoopGetFace = default;
        Module1.A3DTopoCoEdgeGet = default;
        Module1.A3DTopoCoEdgeCreate = default;
        Module1.A3DTopoCoEdgeSetNeighbour = default;
        Module1.A3DTopoCoedgeGetLoop = default;
        Module1.A3DTopoEdgeGet = default;
        Module1.A3DTopoEdgeCreate = default;
        Module1.A3DTopoEdgeGetCoEdges = default;
        Module1.A3DTopoEdgeGetSurfaces = default;
        Module1.A3DTopoEdgeGetOrCompute3DCurve = default;
        Module1.A3DTopoWireEdgeGet = default;
        Module1.A3DTopoWireEdgeCreate = default;
        Module1.A3DTopoUniqueVertexGet = default;
        Module1.A3DTopoUniqueVertexCreate = default;
        Module1.A3DTopoMultipleVertexGet = default;
        // This is the last field reset. A field missing from this list would still hold its old
        // address after FreeLibrary has run.
        Module1.A3DTopoMultipleVertexCreate = default;
    }

    /// <summary>
    /// Releases the native library held in fry, but only if fry is not null. Because fry is set
    /// back to default after the release, a second call finds it null and does nothing, and so does
    /// a call made before anything was loaded.
    /// </summary>
    internal static void UnloadLibrary()
    {
        if(Module1.fry != null)
        {
            // The fields are cleared before the handle is freed. This way no field is left holding
            // an address from a module that has already been released.
            Module1.ResetFunctionPointers();
            // The result of FreeLibrary is discarded. fry is cleared whether or not the release
            // reports success, so a later call will not try the release again.
            _ = Module1.FreeLibrary(Module1.fry);
            // Clearing the handle last keeps the null check above accurate for the next call.
            Module1.fry = default;
        }
    }

    /// <summary>
    /// Returns its argument unchanged. It does no conversion and no null check, so a null pointer
    /// comes back as null.
    /// </summary>
    internal static ExchangeCancelFlagClearer* AsCancelFlagClearer(ExchangeCancelFlagClearer* a)
        => a;

    /// <summary>
    /// Passes the same address to ldx twice: once as Record16Bytes49 and once as ListProxy. Both
    /// arguments refer to the same memory, so anything ldx writes through one view is visible
    /// through the other. The block must stay valid for the whole call.
    /// </summary>
    internal static void ForwardListHandle(App.NativeLayouts.Block16_53* a)
        => Module1.ldx((App.NativeLayouts.Record16Bytes49*)a, (App.NativeLayouts.ListProxy*)a);

    /// <summary>
    /// Like ForwardListHandle, but it gives the block at a to ldr as both Record16Bytes54 and
    /// MapProxy. Both parameters point at the same address.
    /// </summary>
    internal static void ForwardMapHandle(App.NativeLayouts.Block16_58* a)
        => Module1.ldr((App.NativeLayouts.Record16Bytes54*)a, (App.NativeLayouts.MapProxy*)a);

    /// <summary>
    /// Gives the block to ldl as both Record16Bytes51 and SetProxy. Only the pointer types differ;
    /// the address is the same.
    /// </summary>
    internal static void ForwardSetHandle(App.NativeLayouts.Block16_55* a)
        => Module1.ldl((App.NativeLayouts.Record16Bytes51*)a, (App.NativeLayouts.SetProxy*)a);

    /// <summary>
    /// Reads the first pointer-sized field stored at a and returns it. The PRCRepItem is neither
    /// copied nor checked, so a must point to readable memory, and a null first field comes back as
    /// null.
    /// </summary>
    internal static void* GetPrcRepItemPointer(JalriLor.PRCRepItem* a)
        => *((void**)a);

    /// <summary>
    /// Gives the same block to lda as both Record16Bytes56 and QueueProxy. The two parameters refer
    /// to the same memory.
    /// </summary>
    internal static void ForwardQueueHandle(App.NativeLayouts.Block16_60* a)
        => Module1.lda((App.NativeLayouts.Record16Bytes56*)a, (App.NativeLayouts.QueueProxy*)a);

    /// <summary>
    /// Hands the block to hsy retyped as Block24_124. Only the pointer type changes, so hsy works
    /// directly on the memory the caller supplied at a.
    /// </summary>
    internal static void ReleaseStringHandle(App.NativeLayouts.Block32_85* a)
        => Module1.hsy((App.NativeLayouts.Block24_124*)a);

    /// <summary>
    /// Gives the block to lcq as both Record16Bytes57 and VectorProxy. Both arguments point to the
    /// same address.
    /// </summary>
    internal static void ForwardVectorHandle(App.NativeLayouts.Block16_61* a)
        => Module1.lcq((App.NativeLayouts.Record16Bytes57*)a, (App.NativeLayouts.VectorProxy*)a);

    /// <summary>
    /// Gives the block to leo as both Record16Bytes55 and DequeProxy, which share one address.
    /// </summary>
    internal static void ForwardDequeHandle(App.NativeLayouts.Block16_59* a)
        => Module1.leo((App.NativeLayouts.Record16Bytes55*)a, (App.NativeLayouts.DequeProxy*)a);

    /// <summary>
    /// Gives the block to len as both Record16Bytes53 and TreeProxy. As with the other forwarders,
    /// both views refer to the same address.
    /// </summary>
    internal static void ForwardCfHandle(App.NativeLayouts.Block16_57* a)
        => Module1.len((App.NativeLayouts.Record16Bytes53*)a, (App.NativeLayouts.TreeProxy*)a);

    /// <summary>
    /// Stores the total that ReportImportProgress divides by. It has to be called before progress
    /// is reported; otherwise the division uses whatever TotalSize already held.
    /// </summary>
    internal static void SetImportTotalSize(int val)
        => JalriLor.ExchangeCADImporter.TotalSize = val;

    /// <summary>
    /// Converts a raw progress count into a whole-number percentage for the listener, and turns a
    /// listener's stop request into the import cancel flag. When no listener is registered, nothing
    /// happens, so the cancel flag is never set from this method.
    /// </summary>
    internal static void ReportImportProgress(int val)
    {
        if(JalriLor.ExchangeCADImporter.Listener != null)
        {
            // Both operands are converted to double before dividing, so the ratio is not cut down
            // by integer division. For example, val 37 with TotalSize 120 gives 0.30833…, which
            // times 100 is about 30.83.
            double percentage = ((double)val / (double)JalriLor.ExchangeCADImporter.TotalSize) * 100.0;
            // Adding 0.5 before the cast rounds to the nearest whole percent, because the cast to
            // uint drops the fraction. So 30.83 becomes 31.33 and then 31, while 30.4 becomes 30.9
            // and then 30.
            uint progress = (uint)(percentage + 0.5);
            // The listener receives the percentage before its KeepRunning value is read. Even the
            // report that leads to cancellation is delivered first.
            JalriLor.ExchangeCADImporter.Listener.PercentComplete(progress);

            // KeepRunning is checked once per report, so a stop request is only noticed at the
            // next progress call.
            if(!JalriLor.ExchangeCADImporter.Listener.KeepRunning)
            {
                // The flag is only ever set to 1 here and is never cleared. Once a listener stops
                // the run, later reports leave it at 1 even if KeepRunning becomes true again.
                JalriLor.ExchangeCADImporter.ImportCancelFlag = 1;
            }
        }
    }

    /// <summary>
    /// Treats the first eight bytes at a as the base address of a uint array and returns the
    /// address of element _Pos, where each element takes four bytes. For example, base 0x1000 with
    /// _Pos 3 gives 0x100C. There is no bounds check, so _Pos must lie inside the buffer that the
    /// base points to.
    /// </summary>
    internal static uint* GetUIntElementPointer(App.NativeLayouts.StateBlock* a, ulong _Pos)
        => (uint*)(*(long*)a + (long)(_Pos * 4UL));

    /// <summary>
    /// Reads the address stored in the first eight bytes of a and returns the location 32 bytes
    /// past that address, not 32 bytes past a itself. For example, a stored base of 0x2000 gives
    /// 0x2020.
    /// </summary>
    internal static App.NativeLayouts.Block16_88* GetContainerDataPointer(App.NativeLayouts.Record8Bytes04* a)
        => (App.NativeLayouts.Block16_88*)(*(long*)a + 32L);

    /// <summary>
    /// Compares the first eight bytes of the two wrappers as 64-bit integers. This tests whether
    /// both hold the same address; the memory those addresses point to is not compared.
    /// </summary>
    internal static bool ArePointersEqual(App.NativeLayouts.PointerWrapper* a, App.NativeLayouts.PointerWrapper* _Right)
        => *(long*)a == *(long*)_Right;

    /// <summary>
    /// Uses the same rule as GetContainerDataPointer with different layout types: a stored base of
    /// 0x3000 yields 0x3020. The result is computed from the stored address, so a itself is never
    /// dereferenced beyond its first eight bytes.
    /// </summary>
    internal static App.NativeLayouts.Block32_94* GetOffsetPointerAci(App.NativeLayouts.Record8Bytes10* a)
        => (App.NativeLayouts.Block32_94*)(*(long*)a + 32L);

    /// <summary>
    /// This is the negation of the comparison in ArePointersEqualAck. For any pair of PointerHandle
    /// values, exactly one of the two methods returns true.
    /// </summary>
    internal static bool ArePointersNotEqual(App.NativeLayouts.PointerHandle* a, App.NativeLayouts.PointerHandle* _Right)
        => !(*(long*)a == *(long*)_Right);

    /// <summary>
    /// Equal only when the first eight bytes of both handles hold the same 64-bit value, that is,
    /// the same stored address.
    /// </summary>
    internal static bool ArePointersEqualAck(App.NativeLayouts.PointerHandle* a, App.NativeLayouts.PointerHandle* _Right)
        => *(long*)a == *(long*)_Right;

    /// <summary>
    /// Elements here are single bytes, so the offset is _Pos itself with no scaling. For example,
    /// base 0x4000 with _Pos 5 gives 0x4005. As with the other element helpers, no range check is
    /// made.
    /// </summary>
    internal static sbyte* GetSByteElementPointer(App.NativeLayouts.Block24_116* a, ulong _Pos)
        => (sbyte*)(*(long*)a + (long)_Pos);

    /// <summary>
    /// Forwards a to kuw unchanged. It takes the same Block24_116 layout that
    /// GetSByteElementPointer reads its base address from.
    /// </summary>
    internal static void ReleaseWrapperBuffer(App.NativeLayouts.Block24_116* a)
        => Module1.kuw(a);

    /// <summary>
    /// Returns true when the two values hold different 64-bit addresses in their first eight bytes,
    /// and false when they hold the same one.
    /// </summary>
    internal static bool ArePointersNotEqualCb(App.NativeLayouts.PointerValue* a, App.NativeLayouts.PointerValue* _Right)
        => !(*(long*)a == *(long*)_Right);

    /// <summary>
    /// Reads the first pointer-sized field of the block as an A3DMatrix4x4 address. The matrix
    /// itself is not copied, so the result refers to memory reached through the block, and a null
    /// field gives null.
    /// </summary>
    internal static A3DMatrix4x4* GetMatrixPointer(App.NativeLayouts.Block8_16* a)
        => *((A3DMatrix4x4**)a);

    /// <summary>
    /// Returns the matrix pointer unchanged, with no copy and no null check.
    /// </summary>
    internal static A3DMatrix4x4* AsMatrixPointer(A3DMatrix4x4* _Ptr)
        => _Ptr;

    /// <summary>
    /// Each element takes eight bytes, so _Pos is scaled by 8: base 0x5000 with _Pos 2 gives
    /// 0x5010. The result is typed double**, meaning the slots at this address are read as pointers
    /// to double rather than as doubles.
    /// </summary>
    internal static double** GetDoubleElementPointer(App.NativeLayouts.Block24_117* a, ulong _Pos)
        => (double**)(*(long*)a + (long)(_Pos * 8UL));

    /// <summary>
    /// Passes the block and _Val to kob unchanged. This method adds no index and no check of its
    /// own.
    /// </summary>
    internal static void SetDoublePointerElement(App.NativeLayouts.Block24_117* a, double** _Val)
        => Module1.kob(a, _Val);

    /// <summary>
    /// Forwards the Block24_117 block to kvb unchanged. This is the same layout that
    /// GetDoubleElementPointer reads its base address from.
    /// </summary>
    internal static void ReleaseDoubleBuffer(App.NativeLayouts.Block24_117* a)
        => Module1.kvb(a);
}
