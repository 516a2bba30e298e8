/*
 * Turns level measurements from the host into packets on the wrapper's connector incoming queue;
 * level-changed notices are accepted and dropped.
 */
using GARSALIA.Core;
using GARSALIA.Backplane;
using GARSALIA.Instruments.HostView;

namespace GARSALIA.Instruments.Interface
{
    public class HostLevelEventHandlers : LevelHostEventHandlers
    {
        private InstrumentMafWrapper MafWrapper { get; set; }

        public HostLevelEventHandlers(InstrumentMafWrapper mafWrap)
        {
            MafWrapper = mafWrap;
        }

        //level handlers

        public override void OnLevelChanged(LevelData levelData)
        {
        }

        /// <summary>
        /// gets called from MAF world...have to copy it
        /// </summary>
        /// <param name="levelMeas"></param>
        public override void OnLevelMeasurement(GARSALIA.Core.NTransform levelMeas)
        {
            // The packet stores the result of MakeCopy and not levelMeas itself. The wrapper and
            // connector are not null-checked here, so if either is missing this throws.
            MafWrapper.Connector.AddToIncomingQueue(new InstPakLevelMeasurement() { levelFrame = levelMeas.MakeCopy() });
        }

    }
}
