using System.Windows.Input;
using UI.BusinessLogic.ViewModels;

namespace UI.BusinessLogic.Bindables.Instruments
{
    /// <summary>
    /// An entry of the instrument HUD's target and tooling menus (a measurement target or a
    /// tooling definition): what it shows and the command that makes it the active one.
    /// </summary>
    public interface IHudTargetAndToolingMenuItemProps
    {
        string MenuHeader { get; }
        string MenuDescription { get; }
        bool Active { get; }
        bool Enabled { get; }
        bool IsVisible { get; }
        bool IsSetInProgress { get; }
        ICommand SetAsActive { get; }
        LiveInstrumentViewModel LiveInstrumentVm { get; }
    }
}
