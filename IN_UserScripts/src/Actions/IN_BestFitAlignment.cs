using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Commands.Base;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// A scriptable command for using align based on a behavior
    /// </summary>
    [Category("Features")]
    [ExposeToScripting(Description = "Adds a Best Fit alignment.")]
    public class IN_BestFitAlignment : ScriptableCommand
    {
        /// <summary>
        /// The instrument to use within the alignment.
        /// </summary>
        [Input("Specifies the alignment instrument.")]
        public IN_Data Instrument { get; set; }

        /// <summary> The nominal features to copy into the nominal input bucket prior to computation </summary>
        [Input("Items to copy to nominal input bucket")]
        public List<IN_DataLocation> NominalInput { get; set; }

        /// <summary> The actual features to copy into the actual input bucket prior to computation </summary>
        [Input("Items to copy to actual input bucket")]
        public List<IN_DataLocation> ActualInput { get; set; }

        /// <summary> Gets or sets the behavior.</summary>
        /// <value> The behavior. </value>
        [Input("Specifies the alignment behavior.")]
        public string Behavior { get; set; } = typeof(AlignmentBestFit).Name;

        /// <summary> Runs this object. </summary>
        /// <returns> True if it succeeds, false if it fails. </returns>
        [Run("Create a best fit alignment.")]
        public override bool Run()
        {
            // A null or non-instrument Instrument leaves this null, and the alignment is then
            // created with no instrument rather than rejected.
            var instrument = Instrument?.Object?.GetToy() as Instrument;
            var match = IN_CreateAlignmentBehavior.GetBehavior(Behavior);

            // An unknown behavior name stops the script before any command is queued, so the data
            // tree is left untouched.
            if (match is null)
            {
                ScriptLogger.Log($"Unable to find a matching behavior for {Behavior}");
                return false;
            }

            // Captured by the async delegate below; it is read only after RunSync returns, so it
            // must stay false unless creation produced a toy.
            var bSuccess = false;

            // RunSync blocks until OnDo finishes, which is what makes reading bSuccess afterwards
            // valid.
            RunSync(new GenericCommand(CurrentFacade)
            {
                OnDo = async () =>
                {
                    // Create the command and run.
                    var createAlignmentCmd = new AddAlignmentCommand(CurrentFacade, instrument, match);
                    await createAlignmentCmd.Do();
                    // Success depends only on creating the alignment; copy failures below do not
                    // change the returned value.
                    bSuccess = createAlignmentCmd.NewToy != null;
                    if (!bSuccess)
                    {
                        ScriptLogger.Log("Could not create the alignment");
                        return;
                    }

                    /////////////////////////////////////////////////////////////////////////
                    // Copy the selected inputs into the input buckets.
                    /////////////////////////////////////////////////////////////////////////
                    var nominalBucket = createAlignmentCmd.NewToy.GetNominalInputBucket();
                    // The true argument is passed only for the actual bucket; the nominal bucket
                    // is fetched without it.
                    var actualBucket = createAlignmentCmd.NewToy.GetActualInputBucket(true);

                    var d = new List<ICommandBase>();
                    // Empty or null input lists add no copy, so a script may fill only one bucket
                    // or neither.
                    if (NominalInput != null && NominalInput.Any())
                    {
                        // Each location must hold a non-null Object, otherwise the select throws
                        // when the copy enumerates it.
                        d.Add(new CopyCommand(CurrentFacade, NominalInput?.Select(n=>n.Object.GetToy()), nominalBucket));
                    }

                    if (ActualInput != null && ActualInput.Any())
                    {
                        d.Add(new CopyCommand(CurrentFacade, ActualInput?.Select(n=>n.Object.GetToy()), actualBucket));
                    }
                    
                    // Both copies run as one multi-command; with an empty list nothing is copied.
                    await new MultiCommand(CurrentFacade, d).Do();
                }
            });

            return bSuccess;
        }
    }
}
