/*
 * A disposable workspace view model with a button command, push-all and add-instrument actions,
 * and access to a scan buffer.
 */
using System;
using System.Windows.Input;
using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Data {
    public interface IFennoVanWorkSpaceViewModel : IDisposable {
        ICommand FennoVanWorkSpaceButtonPressCommand { get; }
        void PushAll();
        void AddFennoVanInstrument();
        ScanBuffer GetFennoVanScanBuffer();
    }
}
