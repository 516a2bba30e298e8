/*
 * Contract for editing a ToleranceDouble: its high and low bounds as double-based values with a
 * nullable second type, helper list, and commands for new or symmetric tolerances.
 */
using GARSALIA.Core;
using System.Collections.Generic;
using UI.BusinessLogic.Bindables;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.BusinessLogic.ViewModels
{
    public interface IEditToleranceDoubleViewModel : IRefreshable
    {
        string ToleranceLabel { get; }
        ToleranceDouble Tolerance { get; }
        IDoubleBasedValue<double, double?> HighTolerance { get; }
        IDoubleBasedValue<double, double?> LowTolerance { get; }
        List<EditToleranceHelper> EditToleranceHelpers { get; }

        /// <summary>
        /// The tolerance to apply is given when the command is built.
        /// </summary>
        ICommandBase GetSetToleranceCommand(ToleranceDouble newTol);

        ICommandBase GetSetSymmetricCommand();
        IViewBoss GetEditToleranceDialog { get; }
    }
}
