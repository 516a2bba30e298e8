/*
 * Turns native enum values into display strings. The entity-type and analytic-type formatters each
 * return the enumerator's own identifier, or "<unknown>" for a value that no case matches. A
 * second analytic formatter folds each shape and its "Already" variant into one code letter. Three
 * small unsafe helpers deal with pointers: one returns its argument unchanged, and two reinterpret
 * one block address as two typed views and pass both to ikd or ijz. The methods share no state and
 * can be called in any order.
 */
using App.NativeLayouts;

internal partial class Module1
{
	/// <summary>
	/// Returns the enumerator identifier as literal text by way of an explicit switch, so the
	/// output does not depend on enum reflection. C# rejects duplicate constant case labels, so
	/// every listed enumerator must have a distinct underlying value. An integer cast to
	/// A3DEEntityType that matches none of the cases returns "&lt;unknown&gt;". An enumerator added
	/// to the native layout without a case here also returns "&lt;unknown&gt;".
	/// </summary>
	internal static string FormatA3DEEntityType(A3DEEntityType et)
	{
		// Fallback result for any value that no case below assigns, including a value cast from an
		// out-of-range integer.
		var s = "<unknown>";
		// Each case assigns one string and breaks, with no fall-through. At most one assignment
		// runs, and the result is either one identifier or the fallback.
		switch (et)
		{
		// The enumerator named Unknown gets its own identifier text, not the "<unknown>" fallback.
		// A caller can therefore tell a declared unknown type apart from a value the switch does
		// not recognise.
		case A3DEEntityType.kA3DTypeUnknown:
			s = "kA3DTypeUnknown";
			break;
		case A3DEEntityType.kA3DTypeRootBase:
			s = "kA3DTypeRootBase";
			break;
		case A3DEEntityType.kA3DTypeRootBaseWithGraphics:
			s = "kA3DTypeRootBaseWithGraphics";
			break;
		case A3DEEntityType.kA3DTypeAsmModelFile:
			s = "kA3DTypeAsmModelFile";
			break;
		case A3DEEntityType.kA3DTypeAsmProductOccurrence:
			s = "kA3DTypeAsmProductOccurrence";
			break;
		case A3DEEntityType.kA3DTypeAsmPartDefinition:
			s = "kA3DTypeAsmPartDefinition";
			break;
		case A3DEEntityType.kA3DTypeAsmFilter:
			s = "kA3DTypeAsmFilter";
			break;
		// The curve cases, like the other groups below, are ordered by name prefix only. Order has
		// no effect on matching, because a switch on constants picks the single equal label
		// whatever its position.
		case A3DEEntityType.kA3DTypeCrvBase:
			s = "kA3DTypeCrvBase";
			break;
		case A3DEEntityType.kA3DTypeCrvBlend02Boundary:
			s = "kA3DTypeCrvBlend02Boundary";
			break;
		case A3DEEntityType.kA3DTypeCrvNurbs:
			s = "kA3DTypeCrvNurbs";
			break;
		case A3DEEntityType.kA3DTypeCrvCircle:
			s = "kA3DTypeCrvCircle";
			break;
		case A3DEEntityType.kA3DTypeCrvComposite:
			s = "kA3DTypeCrvComposite";
			break;
		case A3DEEntityType.kA3DTypeCrvOnSurf:
			s = "kA3DTypeCrvOnSurf";
			break;
		case A3DEEntityType.kA3DTypeCrvEllipse:
			s = "kA3DTypeCrvEllipse";
			break;
		case A3DEEntityType.kA3DTypeCrvEquation:
			s = "kA3DTypeCrvEquation";
			break;
		case A3DEEntityType.kA3DTypeCrvHelix:
			s = "kA3DTypeCrvHelix";
			break;
		case A3DEEntityType.kA3DTypeCrvHyperbola:
			s = "kA3DTypeCrvHyperbola";
			break;
		case A3DEEntityType.kA3DTypeCrvIntersection:
			s = "kA3DTypeCrvIntersection";
			break;
		case A3DEEntityType.kA3DTypeCrvLine:
			s = "kA3DTypeCrvLine";
			break;
		case A3DEEntityType.kA3DTypeCrvOffset:
			s = "kA3DTypeCrvOffset";
			break;
		case A3DEEntityType.kA3DTypeCrvParabola:
			s = "kA3DTypeCrvParabola";
			break;
		case A3DEEntityType.kA3DTypeCrvPolyLine:
			s = "kA3DTypeCrvPolyLine";
			break;
		case A3DEEntityType.kA3DTypeCrvTransform:
			s = "kA3DTypeCrvTransform";
			break;
		// Surface identifiers, including the numbered blend variants. Each variant has its own
		// case and name, so Blend01 through Blend04 stay distinguishable in output.
		case A3DEEntityType.kA3DTypeSurfBase:
			s = "kA3DTypeSurfBase";
			break;
		case A3DEEntityType.kA3DTypeSurfBlend01:
			s = "kA3DTypeSurfBlend01";
			break;
		case A3DEEntityType.kA3DTypeSurfBlend02:
			s = "kA3DTypeSurfBlend02";
			break;
		case A3DEEntityType.kA3DTypeSurfBlend03:
			s = "kA3DTypeSurfBlend03";
			break;
		case A3DEEntityType.kA3DTypeSurfNurbs:
			s = "kA3DTypeSurfNurbs";
			break;
		case A3DEEntityType.kA3DTypeSurfCone:
			s = "kA3DTypeSurfCone";
			break;
		case A3DEEntityType.kA3DTypeSurfCylinder:
			s = "kA3DTypeSurfCylinder";
			break;
		case A3DEEntityType.kA3DTypeSurfCylindrical:
			s = "kA3DTypeSurfCylindrical";
			break;
		case A3DEEntityType.kA3DTypeSurfOffset:
			s = "kA3DTypeSurfOffset";
			break;
		case A3DEEntityType.kA3DTypeSurfPipe:
			s = "kA3DTypeSurfPipe";
			break;
		case A3DEEntityType.kA3DTypeSurfPlane:
			s = "kA3DTypeSurfPlane";
			break;
		case A3DEEntityType.kA3DTypeSurfRuled:
			s = "kA3DTypeSurfRuled";
			break;
		case A3DEEntityType.kA3DTypeSurfSphere:
			s = "kA3DTypeSurfSphere";
			break;
		case A3DEEntityType.kA3DTypeSurfRevolution:
			s = "kA3DTypeSurfRevolution";
			break;
		case A3DEEntityType.kA3DTypeSurfExtrusion:
			s = "kA3DTypeSurfExtrusion";
			break;
		case A3DEEntityType.kA3DTypeSurfFromCurves:
			s = "kA3DTypeSurfFromCurves";
			break;
		case A3DEEntityType.kA3DTypeSurfTorus:
			s = "kA3DTypeSurfTorus";
			break;
		case A3DEEntityType.kA3DTypeSurfTransform:
			s = "kA3DTypeSurfTransform";
			break;
		case A3DEEntityType.kA3DTypeSurfBlend04:
			s = "kA3DTypeSurfBlend04";
			break;
		// Topology identifiers run from the context and item down through vertices, edges, loops,
		// faces, shells and bodies. Each maps to a distinct string, so logs can be grepped by
		// exact identifier.
		case A3DEEntityType.kA3DTypeTopoContext:
			s = "kA3DTypeTopoContext";
			break;
		case A3DEEntityType.kA3DTypeTopoItem:
			s = "kA3DTypeTopoItem";
			break;
		case A3DEEntityType.kA3DTypeTopoMultipleVertex:
			s = "kA3DTypeTopoMultipleVertex";
			break;
		case A3DEEntityType.kA3DTypeTopoUniqueVertex:
			s = "kA3DTypeTopoUniqueVertex";
			break;
		case A3DEEntityType.kA3DTypeTopoWireEdge:
			s = "kA3DTypeTopoWireEdge";
			break;
		case A3DEEntityType.kA3DTypeTopoEdge:
			s = "kA3DTypeTopoEdge";
			break;
		case A3DEEntityType.kA3DTypeTopoCoEdge:
			s = "kA3DTypeTopoCoEdge";
			break;
		case A3DEEntityType.kA3DTypeTopoLoop:
			s = "kA3DTypeTopoLoop";
			break;
		case A3DEEntityType.kA3DTypeTopoFace:
			s = "kA3DTypeTopoFace";
			break;
		case A3DEEntityType.kA3DTypeTopoShell:
			s = "kA3DTypeTopoShell";
			break;
		case A3DEEntityType.kA3DTypeTopoConnex:
			s = "kA3DTypeTopoConnex";
			break;
		case A3DEEntityType.kA3DTypeTopoBody:
			s = "kA3DTypeTopoBody";
			break;
		case A3DEEntityType.kA3DTypeTopoSingleWireBody:
			s = "kA3DTypeTopoSingleWireBody";
			break;
		case A3DEEntityType.kA3DTypeTopoBrepData:
			s = "kA3DTypeTopoBrepData";
			break;
		case A3DEEntityType.kA3DTypeTopoWireBody:
			s = "kA3DTypeTopoWireBody";
			break;
		// Tessellation identifiers. As everywhere in this switch, the returned text equals the
		// case label's name.
		case A3DEEntityType.kA3DTypeTessBase:
			s = "kA3DTypeTessBase";
			break;
		case A3DEEntityType.kA3DTypeTess3D:
			s = "kA3DTypeTess3D";
			break;
		case A3DEEntityType.kA3DTypeTessFace:
			s = "kA3DTypeTessFace";
			break;
		case A3DEEntityType.kA3DTypeTess3DWire:
			s = "kA3DTypeTess3DWire";
			break;
		case A3DEEntityType.kA3DTypeTessMarkup:
			s = "kA3DTypeTessMarkup";
			break;
		case A3DEEntityType.kA3DTypeMiscAttribute:
			s = "kA3DTypeMiscAttribute";
			break;
		case A3DEEntityType.kA3DTypeMiscCartesianTransformation:
			s = "kA3DTypeMiscCartesianTransformation";
			break;
		case A3DEEntityType.kA3DTypeMiscEntityReference:
			s = "kA3DTypeMiscEntityReference";
			break;
		case A3DEEntityType.kA3DTypeMiscMarkupLinkedItem:
			s = "kA3DTypeMiscMarkupLinkedItem";
			break;
		case A3DEEntityType.kA3DTypeMiscReferenceOnTopology:
			s = "kA3DTypeMiscReferenceOnTopology";
			break;
		case A3DEEntityType.kA3DTypeMiscGeneralTransformation:
			s = "kA3DTypeMiscGeneralTransformation";
			break;
		case A3DEEntityType.kA3DTypeMiscReferenceOnCsysItem:
			s = "kA3DTypeMiscReferenceOnCsysItem";
			break;
		// Representation-item identifiers. Adding a new enumerator to this family needs a matching
		// case here, otherwise the method reports it as "<unknown>".
		case A3DEEntityType.kA3DTypeRiRepresentationItem:
			s = "kA3DTypeRiRepresentationItem";
			break;
		case A3DEEntityType.kA3DTypeRiBrepModel:
			s = "kA3DTypeRiBrepModel";
			break;
		case A3DEEntityType.kA3DTypeRiCurve:
			s = "kA3DTypeRiCurve";
			break;
		case A3DEEntityType.kA3DTypeRiDirection:
			s = "kA3DTypeRiDirection";
			break;
		case A3DEEntityType.kA3DTypeRiPlane:
			s = "kA3DTypeRiPlane";
			break;
		case A3DEEntityType.kA3DTypeRiPointSet:
			s = "kA3DTypeRiPointSet";
			break;
		case A3DEEntityType.kA3DTypeRiPolyBrepModel:
			s = "kA3DTypeRiPolyBrepModel";
			break;
		case A3DEEntityType.kA3DTypeRiPolyWire:
			s = "kA3DTypeRiPolyWire";
			break;
		case A3DEEntityType.kA3DTypeRiSet:
			s = "kA3DTypeRiSet";
			break;
		case A3DEEntityType.kA3DTypeRiCoordinateSystem:
			s = "kA3DTypeRiCoordinateSystem";
			break;
		case A3DEEntityType.kA3DTypeRiCoordinateSystemItem:
			s = "kA3DTypeRiCoordinateSystemItem";
			break;
		case A3DEEntityType.kA3DTypeMkpView:
			s = "kA3DTypeMkpView";
			break;
		case A3DEEntityType.kA3DTypeMkpMarkup:
			s = "kA3DTypeMkpMarkup";
			break;
		case A3DEEntityType.kA3DTypeMkpLeader:
			s = "kA3DTypeMkpLeader";
			break;
		case A3DEEntityType.kA3DTypeMkpAnnotationItem:
			s = "kA3DTypeMkpAnnotationItem";
			break;
		case A3DEEntityType.kA3DTypeMkpAnnotationSet:
			s = "kA3DTypeMkpAnnotationSet";
			break;
		case A3DEEntityType.kA3DTypeMkpAnnotationReference:
			s = "kA3DTypeMkpAnnotationReference";
			break;
		// The one-dimensional math function identifier sits apart from its polynomial,
		// trigonometric and other subtypes further down. Placement does not matter for lookup.
		case A3DEEntityType.kA3DTypeMathFct1D:
			s = "kA3DTypeMathFct1D";
			break;
		case A3DEEntityType.kA3DTypeGraphStyle:
			s = "kA3DTypeGraphStyle";
			break;
		case A3DEEntityType.kA3DTypeGraphMaterial:
			s = "kA3DTypeGraphMaterial";
			break;
		case A3DEEntityType.kA3DTypeGraphPicture:
			s = "kA3DTypeGraphPicture";
			break;
		case A3DEEntityType.kA3DTypeGraphTextureApplication:
			s = "kA3DTypeGraphTextureApplication";
			break;
		case A3DEEntityType.kA3DTypeGraphTextureDefinition:
			s = "kA3DTypeGraphTextureDefinition";
			break;
		case A3DEEntityType.kA3DTypeGraphTextureTransformation:
			s = "kA3DTypeGraphTextureTransformation";
			break;
		case A3DEEntityType.kA3DTypeGraphLinePattern:
			s = "kA3DTypeGraphLinePattern";
			break;
		case A3DEEntityType.kA3DTypeGraphFillPattern:
			s = "kA3DTypeGraphFillPattern";
			break;
		case A3DEEntityType.kA3DTypeGraphDottingPattern:
			s = "kA3DTypeGraphDottingPattern";
			break;
		case A3DEEntityType.kA3DTypeGraphHatchingPattern:
			s = "kA3DTypeGraphHatchingPattern";
			break;
		case A3DEEntityType.kA3DTypeGraphSolidPattern:
			s = "kA3DTypeGraphSolidPattern";
			break;
		case A3DEEntityType.kA3DTypeGraphVPicturePattern:
			s = "kA3DTypeGraphVPicturePattern";
			break;
		case A3DEEntityType.kA3DTypeGraphAmbientLight:
			s = "kA3DTypeGraphAmbientLight";
			break;
		case A3DEEntityType.kA3DTypeGraphPointLight:
			s = "kA3DTypeGraphPointLight";
			break;
		case A3DEEntityType.kA3DTypeGraphDirectionalLight:
			s = "kA3DTypeGraphDirectionalLight";
			break;
		case A3DEEntityType.kA3DTypeGraphSpotLight:
			s = "kA3DTypeGraphSpotLight";
			break;
		case A3DEEntityType.kA3DTypeGraphSceneDisplayParameters:
			s = "kA3DTypeGraphSceneDisplayParameters";
			break;
		case A3DEEntityType.kA3DTypeGraphCamera:
			s = "kA3DTypeGraphCamera";
			break;
		case A3DEEntityType.kA3DTypeMathFct1DPolynom:
			s = "kA3DTypeMathFct1DPolynom";
			break;
		case A3DEEntityType.kA3DTypeMathFct1DTrigonometric:
			s = "kA3DTypeMathFct1DTrigonometric";
			break;
		case A3DEEntityType.kA3DTypeMathFct1DFraction:
			s = "kA3DTypeMathFct1DFraction";
			break;
		case A3DEEntityType.kA3DTypeMathFct1DArctanCos:
			s = "kA3DTypeMathFct1DArctanCos";
			break;
		case A3DEEntityType.kA3DTypeMathFct1DCombination:
			s = "kA3DTypeMathFct1DCombination";
			break;
		case A3DEEntityType.kA3DTypeMathFct3D:
			s = "kA3DTypeMathFct3D";
			break;
		case A3DEEntityType.kA3DTypeMathFct3DLinear:
			s = "kA3DTypeMathFct3DLinear";
			break;
		case A3DEEntityType.kA3DTypeMathFct3DNonLinear:
			s = "kA3DTypeMathFct3DNonLinear";
			break;
		// Drawing identifiers, from the model and sheet down to the individual drawn entity kinds.
		case A3DEEntityType.kA3DTypeDrawingModel:
			s = "kA3DTypeDrawingModel";
			break;
		case A3DEEntityType.kA3DTypeDrawingSheet:
			s = "kA3DTypeDrawingSheet";
			break;
		case A3DEEntityType.kA3DTypeDrawingSheetFormat:
			s = "kA3DTypeDrawingSheetFormat";
			break;
		case A3DEEntityType.kA3DTypeDrawingView:
			s = "kA3DTypeDrawingView";
			break;
		case A3DEEntityType.kA3DTypeDrawingClipFrame:
			s = "kA3DTypeDrawingClipFrame";
			break;
		case A3DEEntityType.kA3DTypeDrawingBlock:
			s = "kA3DTypeDrawingBlock";
			break;
		case A3DEEntityType.kA3DTypeDrawingBlockBasic:
			s = "kA3DTypeDrawingBlockBasic";
			break;
		case A3DEEntityType.kA3DTypeDrawingBlockOperator:
			s = "kA3DTypeDrawingBlockOperator";
			break;
		case A3DEEntityType.kA3DTypeDrawingEntity:
			s = "kA3DTypeDrawingEntity";
			break;
		case A3DEEntityType.kA3DTypeDrawingFilledArea:
			s = "kA3DTypeDrawingFilledArea";
			break;
		case A3DEEntityType.kA3DTypeDrawingPicture:
			s = "kA3DTypeDrawingPicture";
			break;
		case A3DEEntityType.kA3DTypeDrawingVertices:
			s = "kA3DTypeDrawingVertices";
			break;
		case A3DEEntityType.kA3DTypeDrawingCurve:
			s = "kA3DTypeDrawingCurve";
			break;
		// Markup-definition identifiers with the MD prefix. They are interleaved with the
		// Markup-prefixed group below, and each is still matched by its exact value.
		case A3DEEntityType.kA3DTypeMDPosition3D:
			s = "kA3DTypeMDPosition3D";
			break;
		case A3DEEntityType.kA3DTypeMDPosition2D:
			s = "kA3DTypeMDPosition2D";
			break;
		case A3DEEntityType.kA3DTypeMDPositionReference:
			s = "kA3DTypeMDPositionReference";
			break;
		case A3DEEntityType.kA3DTypeMDLeaderSymbol:
			s = "kA3DTypeMDLeaderSymbol";
			break;
		case A3DEEntityType.kA3DTypeMDTextProperties:
			s = "kA3DTypeMDTextProperties";
			break;
		case A3DEEntityType.kA3DTypeMDTextPosition:
			s = "kA3DTypeMDTextPosition";
			break;
		case A3DEEntityType.kA3DTypeMDLeaderDefinition:
			s = "kA3DTypeMDLeaderDefinition";
			break;
		case A3DEEntityType.kA3DTypeMDMarkupLeaderStub:
			s = "kA3DTypeMDMarkupLeaderStub";
			break;
		case A3DEEntityType.kA3DTypeMarkupText:
			s = "kA3DTypeMarkupText";
			break;
		case A3DEEntityType.kA3DTypeMarkupRichText:
			s = "kA3DTypeMarkupRichText";
			break;
		case A3DEEntityType.kA3DTypeMarkupCoordinate:
			s = "kA3DTypeMarkupCoordinate";
			break;
		case A3DEEntityType.kA3DTypeMarkupBalloon:
			s = "kA3DTypeMarkupBalloon";
			break;
		case A3DEEntityType.kA3DTypeMarkupDatum:
			s = "kA3DTypeMarkupDatum";
			break;
		case A3DEEntityType.kA3DTypeMarkupGDT:
			s = "kA3DTypeMarkupGDT";
			break;
		case A3DEEntityType.kA3DTypeMarkupRoughness:
			s = "kA3DTypeMarkupRoughness";
			break;
		case A3DEEntityType.kA3DTypeMarkupDimension:
			s = "kA3DTypeMarkupDimension";
			break;
		case A3DEEntityType.kA3DTypeMarkupLocator:
			s = "kA3DTypeMarkupLocator";
			break;
		case A3DEEntityType.kA3DTypeMarkupMeasurementPoint:
			s = "kA3DTypeMarkupMeasurementPoint";
			break;
		case A3DEEntityType.kA3DTypeMarkupFastener:
			s = "kA3DTypeMarkupFastener";
			break;
		case A3DEEntityType.kA3DTypeMarkupSpotWelding:
			s = "kA3DTypeMarkupSpotWelding";
			break;
		case A3DEEntityType.kA3DTypeMarkupLineWelding:
			s = "kA3DTypeMarkupLineWelding";
			break;
		case A3DEEntityType.kA3DTypeMDDimensionValue:
			s = "kA3DTypeMDDimensionValue";
			break;
		case A3DEEntityType.kA3DTypeMDDimensionToleranceFormat:
			s = "kA3DTypeMDDimensionToleranceFormat";
			break;
		case A3DEEntityType.kA3DTypeMDDimensionSimpleToleranceFormat:
			s = "kA3DTypeMDDimensionSimpleToleranceFormat";
			break;
		case A3DEEntityType.kA3DTypeMDDimensionCombinedToleranceFormat:
			s = "kA3DTypeMDDimensionCombinedToleranceFormat";
			break;
		case A3DEEntityType.kA3DTypeMDDimensionValueFormat:
			s = "kA3DTypeMDDimensionValueFormat";
			break;
		case A3DEEntityType.kA3DTypeMDDimensionFunnel:
			s = "kA3DTypeMDDimensionFunnel";
			break;
		// The returned text matches the enumerator identifier character for character, so output
		// stays searchable against the enum's own spelling.
		case A3DEEntityType.kA3DTypeMDDimensionExtentionLine:
			s = "kA3DTypeMDDimensionExtentionLine";
			break;
		case A3DEEntityType.kA3DTypeMDDimensionLineSymbol:
			s = "kA3DTypeMDDimensionLineSymbol";
			break;
		case A3DEEntityType.kA3DTypeMDDimensionLine:
			s = "kA3DTypeMDDimensionLine";
			break;
		case A3DEEntityType.kA3DTypeMDDimensionSecondPart:
			s = "kA3DTypeMDDimensionSecondPart";
			break;
		case A3DEEntityType.kA3DTypeMDFeatureControlFrame:
			s = "kA3DTypeMDFeatureControlFrame";
			break;
		// Feature-control-frame row identifiers. The general row and its drawing, drafting and
		// datum forms each get their own string.
		case A3DEEntityType.kA3DTypeMDFCFRow:
			s = "kA3DTypeMDFCFRow";
			break;
		case A3DEEntityType.kA3DTypeMDFCFDrawingRow:
			s = "kA3DTypeMDFCFDrawingRow";
			break;
		case A3DEEntityType.kA3DTypeMDFCFDraftingRow:
			s = "kA3DTypeMDFCFDraftingRow";
			break;
		case A3DEEntityType.kA3DTypeMDFCFRowDatum:
			s = "kA3DTypeMDFCFRowDatum";
			break;
		}
		// Returns either the matched identifier or the "<unknown>" fallback set at the top. The
		// result is never null.
		return s;
	}

	/// <summary>
	/// Returns the pointer it is given without reading or writing through it. A null argument
	/// therefore comes back as null, and no validity check is made on the address.
	/// </summary>
	internal static unsafe A3DVector3d* ReturnVector3dPointer(A3DVector3d* a)
	{
		return a;
	}

	/// <summary>
	/// Same pattern as the entity-type formatter, for analytic types. Every plain shape and its
	/// "Already" counterpart map to different strings here, unlike in the single-letter formatter
	/// below. Unmatched values return "&lt;unknown&gt;".
	/// </summary>
	internal static string FormatA3DEAnalyticType(A3DEAnalyticType at)
	{
		// Fallback for values that match none of the fifteen cases below.
		var s = "<unknown>";
		switch (at)
		{
		// The None case returns its identifier text, so "kA3DAnalyticNone" and "<unknown>" remain
		// distinguishable in output.
		case A3DEAnalyticType.kA3DAnalyticNone:
			s = "kA3DAnalyticNone";
			break;
		case A3DEAnalyticType.kA3DAnalyticCircle:
			s = "kA3DAnalyticCircle";
			break;
		case A3DEAnalyticType.kA3DAnalyticAlreadyCircle:
			s = "kA3DAnalyticAlreadyCircle";
			break;
		case A3DEAnalyticType.kA3DAnalyticLine:
			s = "kA3DAnalyticLine";
			break;
		case A3DEAnalyticType.kA3DAnalyticAlreadyLine:
			s = "kA3DAnalyticAlreadyLine";
			break;
		case A3DEAnalyticType.kA3DAnalyticCone:
			s = "kA3DAnalyticCone";
			break;
		case A3DEAnalyticType.kA3DAnalyticAlreadyCone:
			s = "kA3DAnalyticAlreadyCone";
			break;
		case A3DEAnalyticType.kA3DAnalyticCylinder:
			s = "kA3DAnalyticCylinder";
			break;
		case A3DEAnalyticType.kA3DAnalyticAlreadyCylinder:
			s = "kA3DAnalyticAlreadyCylinder";
			break;
		case A3DEAnalyticType.kA3DAnalyticPlane:
			s = "kA3DAnalyticPlane";
			break;
		case A3DEAnalyticType.kA3DAnalyticAlreadyPlane:
			s = "kA3DAnalyticAlreadyPlane";
			break;
		case A3DEAnalyticType.kA3DAnalyticSphere:
			s = "kA3DAnalyticSphere";
			break;
		case A3DEAnalyticType.kA3DAnalyticAlreadySphere:
			s = "kA3DAnalyticAlreadySphere";
			break;
		case A3DEAnalyticType.kA3DAnalyticTorus:
			s = "kA3DAnalyticTorus";
			break;
		case A3DEAnalyticType.kA3DAnalyticAlreadyTorus:
			s = "kA3DAnalyticAlreadyTorus";
			break;
		}
		// Returns the identifier or the fallback. The result is never null.
		return s;
	}

	/// <summary>
	/// Compresses an analytic type to one character for compact output. For example, both
	/// kA3DAnalyticCylinder and kA3DAnalyticAlreadyCylinder return "Y", while None and any
	/// unmatched value both return "?". The plain and "Already" variants cannot be told apart from
	/// this output.
	/// </summary>
	internal static string FormatA3DEAnalyticTypeSingleLetter(A3DEAnalyticType at)
	{
		// text holds the "?" marker, and result starts equal to it. A value matching no case
		// returns "?" without any assignment in the switch.
		var text = "?";
		var result = text;
		switch (at)
		{
		// None is mapped explicitly to the same "?" as an unmatched value. In this output, None
		// and an unrecognised value look identical.
		case A3DEAnalyticType.kA3DAnalyticNone:
			result = text;
			break;
		// Stacked case labels share one body, so the plain and "Already" forms of each shape reach
		// the same assignment.
		case A3DEAnalyticType.kA3DAnalyticCircle:
		case A3DEAnalyticType.kA3DAnalyticAlreadyCircle:
			result = "C";
			break;
		case A3DEAnalyticType.kA3DAnalyticLine:
		case A3DEAnalyticType.kA3DAnalyticAlreadyLine:
			result = "L";
			break;
		// Cone uses "O" and cylinder uses "Y". Neither collides with circle's "C", and each of the
		// seven letters maps back to exactly one shape.
		case A3DEAnalyticType.kA3DAnalyticCone:
		case A3DEAnalyticType.kA3DAnalyticAlreadyCone:
			result = "O";
			break;
		case A3DEAnalyticType.kA3DAnalyticCylinder:
		case A3DEAnalyticType.kA3DAnalyticAlreadyCylinder:
			result = "Y";
			break;
		case A3DEAnalyticType.kA3DAnalyticPlane:
		case A3DEAnalyticType.kA3DAnalyticAlreadyPlane:
			result = "P";
			break;
		// Sphere and torus take their initials "S" and "T", which no other case uses.
		case A3DEAnalyticType.kA3DAnalyticSphere:
		case A3DEAnalyticType.kA3DAnalyticAlreadySphere:
			result = "S";
			break;
		case A3DEAnalyticType.kA3DAnalyticTorus:
		case A3DEAnalyticType.kA3DAnalyticAlreadyTorus:
			result = "T";
			break;
		}
		// Returns one of "C", "L", "O", "Y", "P", "S", "T" or "?". The result is always a single
		// character.
		return result;
	}

	/// <summary>
	/// Casts the single block address to two pointer types and passes both to ikd. The two
	/// arguments alias the same memory, so a write through one view is visible through the other.
	/// The casts perform no check, so the caller must supply an address that the ikd call can read
	/// as both types. A null argument reaches ikd as two null pointers.
	/// </summary>
	internal static unsafe void DispatchSharedHandle(Block16_63* a)
	{
		ikd((Record16Bytes59*)a, (HandleOwner*)a);
	}

	/// <summary>
	/// Same aliasing pattern as the method above: one Block16_56 address is reinterpreted as both a
	/// Record16Bytes52 pointer and a ShapeOwner pointer and handed to ijz. Both views cover the
	/// same bytes, and neither cast validates the address or its size.
	/// </summary>
	internal static unsafe void DispatchShapeHandle(Block16_56* a)
	{
		ijz((Record16Bytes52*)a, (ShapeOwner*)a);
	}
}
