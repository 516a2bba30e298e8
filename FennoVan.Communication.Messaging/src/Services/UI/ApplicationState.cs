/*
 * Declares the contract for application mode state, which raises property change notifications,
 * plus the ApplicationStage flags enum. Settable flags record which special workflow is active,
 * while read-only members report stage, readiness, execution and selection state.
 */
using FennoVan.Communication.Messaging.Services.Selection;
using LanreFen.FennoVan.Core.Services.Execution;
using System;
using System.ComponentModel;

namespace FennoVan.Communication.Messaging.Services.UI
{
    public interface IApplicationMode : INotifyPropertyChanged
    {
        bool SpecialModesEnabled { get; set; }
        bool InWizardMode { get; set; }
        bool InSnappingGenerationMode { get; set; }
        bool InAttachFrameGenerationMode { get; set; }
        bool InAlignmentMode { get; set; }
        bool InReportingMode { get; set; }
        bool InFeatureGenerationMode { get; set; }
        bool InCommandCenterMode { get; set; }
        bool InSpecialMode { get; }
        bool IsInModellingMode { get; }
        bool IsInCellLayoutingMode { get; }
        bool IsInProgrammingMode { get; }
        bool IsInExecutionMode { get; }
        bool IsInCalibrationMode { get; }
        bool IsInProgrammingOrExecutionMode { get; }
        bool IsInModellingOrCellLayoutMode { get; }
        bool IsInModellingCellCalibrationMode { get; }
        bool ValidationReady { get; }
        bool CollisionReady { get; }
        bool MetrologyReady { get; }
        /// <summary>
        /// Stage's type is a flags enum, so one value can combine several stages.
        /// </summary>
        ApplicationStage Stage { get; set; }
        ExecutionState ExecutionState { get; }
        SpecialMode Mode { get; set; }
        SelectionType SelectionType { get; }
        /// <summary>
        /// wasCanceled is true whenever a caller omits it.
        /// </summary>
        void ChangeToSpecialMode(SpecialMode state, bool wasCanceled = true);
    }

    /// <summary>
    /// Each stage is its own bit, and All is 31, the OR of 1, 2, 4, 8 and 16; test stages with
    /// HasFlag.
    /// </summary>
    [Flags]
    public enum ApplicationStage
    {
        NoStage = 0,
        Modelling = 1,
        CellLayouting = 2,
        Execution = 4,
        Programming = 8,
        Calibration = 16,
        All = 31
    }
}
