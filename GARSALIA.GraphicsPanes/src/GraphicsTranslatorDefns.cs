using GARSALIA.Graphics;
using System;
using System.Collections.Generic;

namespace GARSALIA.GraphicsPanes
{
    /// <summary>
    /// Provided by the graphics window (GraphicalPane)
    /// </summary>
    public interface IGraphicsDirectRequests
    {
        IEnumerable<GARSALIA.Core.NPoint> ConvertWorldToUILayout(IEnumerable<Core.NVector> worldPts, double layoutWidth = 0, double layoutHeight = 0);
        IEnumerable<WindowPos> ConvertWorldToWindow(IEnumerable<Core.NVector> worldPts);
    }

    /// <summary>
    /// Translators are responsible for producing CorrectGraphics.Base entities from model objects.
    /// 
    /// Multiple translators might need to be created for a single model file, however, because different camerawork expectations
    /// (camera, camera target, center of rotation) and animation requirements feature heavily and
    /// these properties are only really on a translator
    /// 
    /// </summary>
    public interface IGraphicsTranslator
    {
        /// <summary>
        /// the type that is supported
        /// </summary>
        Type GetSupportedType();

        /// <summary>
        /// The critical function that adds/updates Correct Graphics entities to correspond to the passed in model object
        /// </summary>
        /// <param name="obj">the object to update</param>
        /// <param name="gPro">The current pane.  Contains providers.</param>
        /// <param name="gfxSet">contains existing graphics.  Entities can be added/removed/updated</param>
        void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet);
        /// <summary>
        /// Gives the subset of entities that should count when fitting the camera, which may differ
        /// from all drawn entities.
        /// </summary>
        IList<IGraphicsEntity> GetEntitiesForAutoscale(object obj, GraphicsEntitySet gfxSet);
    }

    /// <summary>
    /// Allows translators to communicate well with the owning classes.
    /// </summary>
    public interface IGraphicsTranslatorSet
    {
        void Shutdown();

        IGraphicsTranslator GetTranslatorForObject(object obj);

        /// <summary>
        /// Called with every object's entity set after a scene update; the dictionary is read-only,
        /// so translators must not add or remove objects here.
        /// </summary>
        void OnSceneUpdate(IReadOnlyDictionary<object,GraphicsEntitySet> gfxSetDict);

        /// <summary>
        /// Null leaves each entity's own state in force; true or false forces it for all entities
        /// of this set.
        /// </summary>
        bool? HighlightedOverride { get; set; }
        bool? SelectedOverride { get; set; }
        bool? IsDeemphasizedOverride { get; set; }

        /// <summary>
        /// Settable so the pane can hand translators coordinate conversion after they are
        /// constructed.
        /// </summary>
        IGraphicsDirectRequests GfxDirect { get; set; }
        IGraphicsPane Pane { get; set; }
    }
}
