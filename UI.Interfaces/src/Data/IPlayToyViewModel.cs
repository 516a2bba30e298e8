/*
 * A playlist item view model that produces a play command and a leaving-command factory, and
 * carries skip and auto-advance flags.
 */
using System;
using UI.Interfaces.Commands.Base;

namespace UI.Interfaces.Data {
    public interface IPlayToyViewModel : IToyViewModel {
        ICommandBase MasterPlay();
        Func<ICommandBase> OnLeaving { get; }
        bool IsActive { get; }
        bool Skip { get; set; }
        bool AutomaticallyAdvance { get; }
    }
}
