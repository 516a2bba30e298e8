using System;
using System.Collections.Generic;

using UI.Interfaces.Data;

using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;

namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// IFacade bound interface to create and mutate CAD model instances.
    /// </summary>
    public interface ICadHelper : IDisposable
    {
        /// <summary>
        /// Convert <paramref name="cadSelection"/> items into a cloud. 
        /// </summary>
        /// <param name="cadSelection">Model selection for which to extract cloud.</param>
        /// <param name="extractionMode">Specifier for how the clouds is extracted</param>
        /// <returns>A populated <c>PhysicalToy</c>, or <c>null</c>.</returns>
        PhysicalToy CreatePhysicalToyFromCadExtraction (ICadComponentSelection cadSelection, CadExtractionMode extractionMode);

        /// <summary>
        /// Allow user to reverse faces.
        /// </summary>
        /// <param name="results">Selection items</param>
        /// <param name="optype">The operation to perform</param>
        void ModifyFaces(List<SelectedObCADModelInfo> results, CadFaceOperation optype);

        /// <summary>
        /// Highlight CAD model component.
        /// </summary>
        /// <param name="selCADInfo">Facet or component of <see cref="CADModel"/>.</param>
        void HighlightCad(SelectedObCADModelInfo selCADInfo);

        /// <summary>
        /// Clear highlighted CAD component surfaces.
        /// </summary>
        void ClearHighlight();
        
        /// <summary>
        /// Added target to share with instrument.
        /// </summary>
        /// <param name="theLoc">The CAD marker to add to.</param>
        /// <returns>Returns true if added.</returns>
        bool AddTargetToCad(LocationOnCADMarker theLoc);

        /// <summary>
        /// Try to find target on CAD model.
        /// </summary>
        /// <param name="target">Selected target</param>
        /// <returns>True if we have target on our model.</returns>
        bool ContainsTarget(SelectedObCADModelInfo target);

        /// <summary>
        /// Removes instrument marker from CAD model.
        /// </summary>
        /// <param name="selCADInfo">Target to remove from model.</param>
        void RemoveTarget(SelectedObCADModelInfo selCADInfo);

        /// <summary>
        /// Update Instrument marker for mouseover.
        /// </summary>
        /// <param name="marker"><see cref="LocationOnCADMarker"/> to update.</param>
        void UpdateMouseOverTarget(LocationOnCADMarker marker);

        /// <summary>
        /// Remove mouse-over instrument marker.
        /// </summary>
        void ClearMouseOverTarget();

        /// <summary>
        /// Generate cad location directive
        /// </summary>
        /// <param name="cadSelection">The selection generating the directive</param>
        /// <param name="extractionMode">How the point will be extracted</param>
        /// <param name="markerType">The type of marker to generate</param>
        /// <returns></returns>
        LocationOnCADMarker GenerateCadMarker(ICadComponentSelection cadSelection,
           CadExtractionMode extractionMode = CadExtractionMode.CadSurfacePoints,
           CadLocationType markerType = CadLocationType.Target);

        /// <summary>
        /// Free external resource for Instrument Graphics.
        /// </summary>
        void Cleanup();
    }
}
