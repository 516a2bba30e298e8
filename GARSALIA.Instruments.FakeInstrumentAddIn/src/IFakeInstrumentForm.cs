/*
 * Contract for the fake instrument's disposable window: owner link, visibility, probing mode and
 * its current action, target selection, the current condition, and probe scan rate and packet size
 * settings.
 */
using System;
using System.Windows.Forms;

namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    public interface IFakeInstrumentForm : IDisposable
    {
        void SetOwner(FakeInstrumentAddIn _owner);
        bool Visible { get; set; }
        bool IsInProbingMode();
        string GetCurrentProbingAc();
        void SetCurrentProbingAc(string acName);
        void OnTargetSelected(double rad, string name, TargetAttributes tAtt);
        FakeInstrumentForm.econdition CurrentCondition { get; set; }
        int GetProbeScanPtsPerSecond();
        int GetProbeScanPtsPerPacket();
        void Show();
        void Hide();
    }
}
