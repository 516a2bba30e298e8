using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;

namespace GARSALIA.Instruments
{
    /// <summary>
    /// This class is mean to hold the important transforms calculated from the
    /// InstrumentModel.  There will be a dependency on this class for an
    /// InstrumentDisplay and an InstrumentKinematics to draw and move things
    /// around.  There will be a dependency of this class for the Device as well.
    /// Use a variation of this class in the case of instruments WITHOUT selectable
    /// moveable models.  In them set the wrapper as the visual and reference the visual that defines the groupings.
    /// </summary>
    public class InstrumentModelKinematicWrapper
    {

        // The model data that defines the instrument.
        public InstrumentModel model;

        /// <summary>
        /// The transforms are built once from the model's list at construction time. Models added
        /// afterwards are not included until a new wrapper is created.
        /// </summary>
        public InstrumentBaseModelTransforms modelToBaseTransforms;//Active transforms

        public InstrumentModelKinematicWrapper(InstrumentModel model)
        {
            this.model = model;
            this.modelToBaseTransforms = new InstrumentBaseModelTransforms(model);
        }
        /// <summary>
        /// This is virtual so that wrappers for other instrument kinds can add their own steps to
        /// the update.
        /// </summary>
        public virtual void UpdateModelTransforms()
        {
            this.modelToBaseTransforms.UpdateModelTransforms();
        }
        public IList<NTransform> GetLinkTransforms()
        {
            return this.modelToBaseTransforms.GetLinkTransforms();
        }

        /// <summary>
        /// These are only valid after UpdateModelTransforms has been called at least once.
        /// </summary>
        public IList<NTransform> GetCADToBaseTransforms()
        {
            return this.modelToBaseTransforms.GetCADToBaseTransforms();
        }
    }//end model wrapper
}
