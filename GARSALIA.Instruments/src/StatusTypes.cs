/*
 * Declares three enums: a status kind for display updates, a wait outcome and a target kind. None
 * sets explicit values, so each member's number is its position counted from 0, and adding or
 * reordering members changes the numbers of every member after it.
 */
using System;

namespace GARSALIA.Instruments
{
    [Serializable]
    public enum hudStatusType
    {
        /// <summary>
        /// unknown is 0, the default of any hudStatusType field left unset, such as
        /// StatusChangedEventArgs.hudStat.
        /// </summary>
        unknown, connected, disconnected, error, searching, driving, waitingForTarget, notReady, ready,
        waitingForMove, waitingForStable, changingFace, measuring, measureStopped, acquisitionProfileChanged,
        waitingForLaserStabilize, waitingForInitialize, waitingForController, completedLaserStabilize,
        completedInitialize, completedController, precondition, warning, information, dontShowConnectionDialog,
        warningDontUnpopOnReady,
        HudStatusApplyingPreset, HudStatusApplyingPresetDone, HudStatusDriftDetected, HudStatusWaitingForEUser,
        HudStatusWaitingForEUserNoInput, HudStatusWaitingForEUserCanceled, HudStatusWaitingForEUserAcknowledged,
        HudStatusFatalError, HudStatusAddInProcessWasMurdered, HudStatusStartingCheck,
        HudStatusFollowMode, HudStatusScanning, HudStatusComputing, HudStatusDone, RespOK, Disbanded, STA_ERR_TIMEOUT_, STA_ERR_COMM_ERROR_
    };
    /// <summary>
    /// pw_waiting is 0 and therefore the default value.
    /// </summary>
    [Serializable]
    public enum procWaitStatus { pw_waiting, pw_donesuccess, pw_donefail, pw_doneabort };

    [Serializable]
    public enum targetType
    {
        /// <summary>
        /// tt_none is 0, the default; SelectableTarget passes its chosen value on to
        /// TargetAttributes.
        /// </summary>
        tt_none,
        tt_probe_default,
        tt_reflector_default,
        tt_reflector_rrr,
        tt_reflector_brr,
        tt_reflector_tbr,
        tt_reflector_mirror,
        tt_reflector_cateye,
        tt_reflector_sce,
        tt_scantarget,
        tt_6D_tprobe,
        tt_6D_bprobe,
        tt_6D_tmac_basic,
        tt_6D_tmac_extended,
        tt_6D_tmac_frame,
        tt_6D_tmac_inspect,
        tt_6D_tmac_multiface,
        tt_linescanner_tscan,
        tt_linescanner_LAS,
        tt_6D_iprobe,
        tt_6D_vprobe,
        tt_linescanner_iscan,
        tt_activetarget_minime,
        tt_lineScanner_hexarmscanner,
        tt_areascanner_zeus,
        tt_linescanner_faroarmscanner,
        tt_probe_dynamicprobetip,
        tt_reflectorless,
        tt_tape,
        tt_reflector_windowed,
        tt_6D_Faro6Probe,
        /// <summary>
        /// These six members drop the tt_ prefix but continue the same implicit numbering after
        /// tt_6D_Faro6Probe.
        /// </summary>
        kugelaufsatz, kugelaufsatz_red, toolTracker3hrSafe, toolTracker6hrSafe, SixDofLeapfrog, SixDofGravity
    };
}
