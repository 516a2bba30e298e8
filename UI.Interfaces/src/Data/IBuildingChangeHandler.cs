/*
 * Handles batches of building change packets asynchronously and exposes computing and dirty flags,
 * with WPF commands to cancel a compute cycle or request a dirt sweep.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace UI.Interfaces.Data {
    public interface IBuildingChangeHandler {
        /// <summary>
        /// Packets arrive as plain objects; shieldActive is a delegate, so it is queried during
        /// processing rather than passed as a fixed value.
        /// </summary>
        Task HandleBuildingChanges(List<object> packets, Func<bool> shieldActive);
        bool IsBuildingComputing { get; }
        ICommand OnCancelComputeCycle { get; }
        void RequestDirtSweep();
        bool IsBuildingDirty { get; }
        ICommand OnRequestDirtSweep { get; }
    }
}
