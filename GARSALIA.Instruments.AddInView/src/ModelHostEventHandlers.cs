/*
 * Host callback that receives the updated transform list of the instrument model from modeling
 * add-ins.
 */
using System.AddIn.Pipeline;
using System.Collections.Generic;
using GARSALIA.Core;

namespace GARSALIA.Instruments.AddInView
{
    public abstract class ModelHostEventHandlers
    {
        public abstract void OnInstrumentModelUpdate(List<NTransform> transforms);
    }
}
