/*
 * Lets the host bring the add-in's main window forward; it reports success only when the add-in
 * reference given at construction exists.
 */
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    internal class FakeRemoteGui : RemoteGuiAddInView
    {
        private readonly FakeInstrumentAddIn _addin;

        public FakeRemoteGui(FakeInstrumentAddIn addin)
        {
            _addin = addin;
        }

        public override bool ActivateMainGui()
        {
            var success = false;
            if (_addin != null)
            {
                _addin.PopMainGui();
                success = true;
            }
            return success;
        }
    }
}
