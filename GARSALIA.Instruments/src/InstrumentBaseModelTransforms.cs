using System.Collections.Generic;
using System.Linq;

using GARSALIA.Core;

namespace GARSALIA.Instruments
{
    /// <summary>
    /// Uses the InstrumentModel which is just the data (including transforms between models)
    /// to create transforms that place all of the models in the same space.
    /// </summary>
    public class InstrumentBaseModelTransforms
    {
        #region Public Methods
        /// <summary>
        /// A null model leaves all three lists empty, so UpdateModelTransforms does nothing and the
        /// getters return empty lists.
        /// </summary>
        public InstrumentBaseModelTransforms(
            InstrumentModel model)
        {
            //Types of transforms to include
            CadGroupToLink = new List<NTransform>();
            // The three lists are filled in step, one entry per model datum, so index i refers to
            // the same link in each list.
            LinkToPrev = new List<NTransform>();
            CadGroupToBase = new List<NTransform>();

            if (model != null)
            {
                foreach (InstrumentModelData ModData in model.Models)
                {
                    // The transform objects from the model are stored, not copied, so later edits
                    // to the model data show up here.
                    CadGroupToLink.Add((ModData.ShiftTransform));//a local part of the cad that was clipped from the whole model
                    LinkToPrev.Add((ModData.InitialTransform));//the transform of the joints at zero load and origin
                    // This is only a placeholder until UpdateModelTransforms runs. Until then,
                    // each entry holds whatever new NTransform() produces.
                    CadGroupToBase.Add(new NTransform());//the combined pose of cad clipping AND the LOAD AND JOINT TRANSFORM relative to the base model
                }
            }

        }//end Construction


        public IList<NTransform> GetLinkTransforms()
        {
            // The live internal list is returned, so callers see later updates and can also change
            // it.
            return LinkToPrev;
        }

        public IList<NTransform> GetCADToBaseTransforms()
        {
            return CadGroupToBase;
        }


        /// <summary>
        /// Updates the internal transforms that are created based on the model transforms
        /// </summary>
        public void UpdateModelTransforms()
        {
            // Links are ordered outward from the base, so the accumulated product chains each link
            // onto the ones before it.
            NTransform accum = new NTransform();

            for (int i = 0; i < CadGroupToLink.Count; i++)
            {
                // Multiplication order matters. For three links, entry 2 becomes L0*L1*L2*C2,
                // where L is a LinkToPrev entry and C is a CadGroupToLink entry.
                accum = accum * LinkToPrev[i];
                // Each slot is replaced with a new transform rather than mutated in place, so any
                // transforms previously handed out keep their old values.
                CadGroupToBase[i] = (accum * CadGroupToLink[i]);
            }
        }

        #endregion Public Methods

        #region Properties

        //Model Space to CAD group Space - e.g. Crawler(CADGroup1) to Mounting Data().
        private IList<NTransform> CadGroupToLink { get; set; }//OEM Model Data

        // CAD group Space to "pre-joint" - no external load.  (e.g. Mounting Data(link1) to preJoint.)
        private IList<NTransform> LinkToPrev { get; set; }//OEM Model Data

        /// <summary>
        /// The concatenated transform that combines cad group transforms and prejoint transforms.
        /// </summary>
        private IList<NTransform> CadGroupToBase { get; set; }

        #endregion

    }//end Class InstrumentBaseModelTransforms

}
