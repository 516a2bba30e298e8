/*
 * A refreshable, visible value adjusted by step increments and decrements and by drag start and
 * end commands.
 */
using System.Windows.Input;

namespace UI.Interfaces.Data {
    public interface IIterativeValue : IRefreshable, IVisible {
        ICommand OnDragStarted { get; }
        ICommand OnDragEnded { get; }
        void OnIncreaseStep();
        void OnDecreaseStep();
    }
}
