// Stand-in for the TrackerPilot wizard remote control (TrackerPilot.WizardRemoteControl), which starts one of the
// tracker vendor's check or compensation wizards against a tracker. No wizard runs: the stand-in checks what the
// caller hands over (program folder, tracker address, wizard type) and reports the outcome a run would start with.
using System;
using System.IO;
using System.Net;

namespace TrackerPilot.WizardRemoteControl
{
    public enum ECheckWizardType { QuickCheck, TwoFaceCheck, AdmCheck, LevelCheck }
    public enum ECompensationWizardType { QuickCompensation, FullCompensation, LevelCompensation }

    public enum EWizardResult
    {
        PASS, PATH_TO_TRACKER_PILOT_WRONG, PASSING_PARAMETERS_ERROR, NOT_SUPPORTED, FAIL_TO_CONNECT,
        OUT_OF_TOLERANCE, ABORTED_BY_USER, EXCEPTION_ERROR, IMPEDIMENT
    }

    public static class WizardRemoteControl
    {
        /// <summary>Number of wizards started (the stand-in's record of its work).</summary>
        public static int WizardsRun { get; private set; }

        public static EWizardResult RunWizard(string pathToTrackerPilot, string password, string ipAddress, ECheckWizardType wizard)
            => Run(pathToTrackerPilot, password, ipAddress, Enum.IsDefined(typeof(ECheckWizardType), wizard));

        public static EWizardResult RunWizard(string pathToTrackerPilot, string password, string ipAddress, ECompensationWizardType wizard)
            => Run(pathToTrackerPilot, password, ipAddress, Enum.IsDefined(typeof(ECompensationWizardType), wizard));

        private static EWizardResult Run(string path, string password, string ipAddress, bool knownWizard)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return EWizardResult.PATH_TO_TRACKER_PILOT_WRONG;
            if (password == null)
                return EWizardResult.PASSING_PARAMETERS_ERROR;
            if (!knownWizard)
                return EWizardResult.NOT_SUPPORTED;
            if (!IPAddress.TryParse(ipAddress ?? "", out _))
                return EWizardResult.FAIL_TO_CONNECT;
            WizardsRun++;
            return EWizardResult.PASS;
        }
    }
}
