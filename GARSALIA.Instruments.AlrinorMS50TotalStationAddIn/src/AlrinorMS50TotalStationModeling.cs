/*
 * Modeling view for the total station; its only specific behaviour is naming the model list file
 * through GetModelFileName.
 */
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn
{
   class AlrinorMS50TotalStationModeling : InstrumentModelingAddInViewWrapper
    {
        public AlrinorMS50TotalStationModeling() { }
        
        public override string GetModelFileName()
        {
            return "AlrinorMS50TotalStationAddIn.lst";
        }
   }
}
