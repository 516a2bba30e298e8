using GARSALIA.Instruments.AddInView;
using System;

namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    /// <summary>
    /// A 'dummy' implementation of IFakeInstrumentForm: 
    /// Used to allow for 'headless' unit testing, as the WPF form window fails to initialize without a dispatcher
    /// </summary>
    public class DummyFakeInstrumentForm : IFakeInstrumentForm
    {
        /// <summary>
        /// The form has no effect here, so the owner is never stored; the constructor sets the
        /// starting condition to waitingForController.
        /// </summary>
        public DummyFakeInstrumentForm(FakeInstrumentAddIn fakeInstrumentAddIn)
        {
            SetOwner(fakeInstrumentAddIn);
        }

        public void Show()
        {

        }

        public void Hide()
        {

        }
        public void Dispose()
        {

        }
        public void SetOwner(FakeInstrumentAddIn owner)
        {
            CurrentCondition = FakeInstrumentForm.econdition.waitingForController;
        }
        /// <summary>
        /// Always true, so the measure button always goes down the probing path and never the
        /// scanning path.
        /// </summary>
        public bool IsInProbingMode()
        {
            return true; //! force probing mode: pressing meas key will result in a fake updates sent back
        }

        /// <summary>
        /// The starting value must match the profile name that
        /// FakeDriving.PrepareForDrivenMeasurement switches to.
        /// </summary>
        private string _probingAc = "Single Point";

        public string GetCurrentProbingAc()
        {
            return _probingAc; //standard single point meas profile name
        }
        public void SetCurrentProbingAc(string acName)
        {
            _probingAc = acName;
        }
        public void OnTargetSelected(double rad, string name, TargetAttributes tAtt)
        {

        }
        public bool Visible { get; set; }

        public FakeInstrumentForm.econdition CurrentCondition {get; set;}

        /// <summary>
        /// These rates are copied into FakeProbing when the main GUI is shown and on each measure
        /// press: 2000 points per second in packets of 100 gives 20 packets per second.
        /// </summary>
        public int GetProbeScanPtsPerSecond()
        {
            return 2000;
        }

        public int GetProbeScanPtsPerPacket()
        {
            return 100;
        }
    }
}
