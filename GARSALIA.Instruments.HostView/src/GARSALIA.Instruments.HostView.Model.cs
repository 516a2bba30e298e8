using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;
using System.IO;

namespace GARSALIA.Instruments.HostView
{
    #region Modeling - From Host to Model Interface

    /// <summary>
    /// Setup happens in two steps: EstablishInitialAddInTransforms runs first, then
    /// AcceptModelAndBuildKinematics finishes the kinematic chain.
    /// </summary>
    public abstract class ModelHostView : GARSALIA.Instruments.AddInFramework.IGarsaliaMinorHostView
    {
        /// <summary>
        /// Check if facade is alive by pinging the ViewAddIn
        /// </summary>
        public abstract bool Alive { get; }

        /// <summary>
        /// The callback is how the add-in side pushes notices to the application; register it
        /// before starting the two setup steps.
        /// </summary>
        public abstract void InitializeAddInToHostCommunication(System.Action<GARSALIA.Instruments.AddInFramework.HostViewNoticeToApp> msgPush);

        /// <summary>
        /// Returns the filename of the model file
        /// Returns "" if no filename available
        /// </summary>
        public abstract string GetModelFileName();

        /// <summary>
        /// Registers View interface (event handler) so that it can receive Instrument
        /// updates (ie Instrument Model Change from Model Change from interactive kinematics)
        /// </summary>
        /// <param name="handler">Event handling interface reference</param>
        public abstract void RegisterModelEventHandler(ModelHostEventHandlers handler);

        /// <summary>
        /// Check whether Functional Model Accepted
        /// Inputs: Model from file, and newly formulated model from AddIn
        /// </summary>
        /// <param name="model">Model as the main (e.g. aut file) app sees it</param>
        /// <param name="modelingDirectory">Path to the "modeling" directory</param>
        public abstract bool AcceptModelAndBuildKinematics(InstrumentModel model, string modelingDirectory, string modelId);

        /// <summary>
        /// Two part process, this call allows the View to established Answers the query
        /// during the View to Instrument initialization in this call.  The next call 
        /// allows the AddIn to formalize the final kinematic chain.
        /// </summary>
        public abstract bool EstablishInitialAddInTransforms(string modelingDirectory, string modelID);
    }


    /// <summary>
    /// Event handling from Instrument to Host
    /// </summary>
    public abstract class ModelHostEventHandlers
    {
        /// <summary>
        /// The list carries the kinematic chain transforms that make up the instrument model, and
        /// it is sent whenever that model changes.
        /// </summary>
        public abstract void OnInstrumentModelUpdate(List<NTransform> transforms);
    }

    #endregion // Modeling
}
