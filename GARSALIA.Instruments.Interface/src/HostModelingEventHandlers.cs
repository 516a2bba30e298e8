/*
 * Passes instrument model updates, given as a list of transforms, from the host to the wrapper's
 * connector incoming queue as one packet per call. The list reference goes into the packet as it
 * is. A null connector skips the event, but the wrapper itself must be set.
 */
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments.HostView;
using System.Collections.Generic;

namespace GARSALIA.Instruments.Interface
{
    public class HostModelingEventHandlers : ModelHostEventHandlers
    {

        private InstrumentMafWrapper MafWrapper { get; set; }

        public HostModelingEventHandlers(InstrumentMafWrapper mafWrap)
        {
            MafWrapper = mafWrap;
        }

        public override void OnInstrumentModelUpdate(List<NTransform> transforms)
        {
            MafWrapper.Connector?.AddToIncomingQueue(new InstPakModelUpdate() { transforms = transforms });
        }
    }
}
