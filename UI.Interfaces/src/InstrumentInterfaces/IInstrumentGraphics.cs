using System.Collections.Generic;

using UI.Interfaces.Managers;

using GARSALIA.Core;
using GARSALIA.GraphicsPanes;
using GARSALIA.Instruments;

namespace UI.Interfaces.InstrumentInterfaces
{
    /// <summary>
    /// An interface that describes the properties and capacities of the 
    /// instrument graphic plugins.
    /// </summary>
    public interface IInstrumentGraphics
    {
        /// <summary>
        /// Gets the <see langword="InstrumentModel"/> for which this instance makes geometric representations.
        /// </summary>
        InstrumentModel InstModel { get; }

        /// <summary>
        /// Connect a new instrument model to this instance.
        /// </summary>
        /// <param name="model">The model to which we aspire.</param>
        void SetInstModel(InstrumentModel model);

        /// <summary>
        /// Gets component pieces of a complete instrument model.
        /// </summary>
        IList<object> InstModelPieces { get; }

        /// <summary>
        /// Gets the list of base transforms for the kinimatic links.
        /// </summary>
        List<NTransform> ReadonlyBaseTransforms { get; }

        /// <summary>
        /// Gets the key that valids the compatibility of the messages between the graphic
        /// plugin and the underlying connected software.
        /// </summary>
        /// <remarks>
        /// When the connected software provides the instrument model, the key will be transmitted to
        /// to RemoteGraphics.  These two keys are compared.  If they are the same, the instrument transforms
        /// are assumed to be valid.  If they differ, there must be a way to convert the model to a format
        /// useable by GDT.
        /// </remarks>
        string ModelKey { get; }

        /// <summary>
        /// Gets a queue that acts as an interlock for all pending graphic operations
        /// </summary>
        GarsaliaQueueEx GraphicQueue { get; }

        /// <summary>
        /// Called when the current profile is removed.
        /// </summary>
        void OnDelete();

        /// <summary>
        /// Record changes in the wire file.
        /// </summary>
        /// <param name="key">Proposed key binding the model to this parent.</param>
        /// <returns>Returns the instance of he model that was effected. Null, if no change.</returns>
        InstrumentModel ValidateModelKey(string key);

        /// <summary>
        /// Put expected values (finalized kinematic transforms), on a conveyance to the UI Thread.
        /// </summary>
        void UpdateKinematicModel();

        /// <summary>
        /// Removes the graphics
        /// </summary>
        void RemoveGraphics();

        /// <summary>
        /// Creates the instrument graphics
        /// </summary>
        /// <param name="model"></param>
        /// <param name="pane"></param>
        void CreateInstrumentGraphics(InstrumentModel model, IGraphicsPane pane);
    }
}
