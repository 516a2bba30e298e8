using System.AddIn.Pipeline;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    /// <summary>
    /// Kinematic model capability; model updates are pushed to the host as lists of transforms.
    /// </summary>
    [AddInBase]
    public abstract class ModelAddInView
    {
        /// <summary>
        /// Always need to be able to ask if add in running
        /// </summary>
        public bool Alive { get { return true; } }

        public abstract string GetModelFileName();

        /// <summary>
        /// Base class must be C# facing UI, during construction you supply required events;
        /// otherwise we run a pretty serious risk of losing events that were fired on/before Connect().
        /// </summary>
        /// <param name="handler"></param>
        public abstract void RegisterModelEventHandler(ModelHostEventHandlers handler);
    
        /// <summary>
        /// Reports TRUE when determination of the model,forward kinematics and initial transforms are completed.
        /// Resulting from Connection, initiate a background connection
        /// /// The host is allowed a maximal initial timeout that is artificially limited to
        /// the TimeoutToShowNoValuePopupMs.  The host really wants this to succeed, and the
        /// only thing a which can go wrong is if there has been a communication failure.
        /// </summary>
        /// <returns></returns>
        public abstract bool AcceptModelAndBuildKinematics(InstrumentModel model, string modelingDirectory, string modelId);

        /// <summary>
        /// This method must be provided if a model was provided to the host to establish the tip
        /// - there must be some other method for doing this promptly - it may be in
        /// GetPowerProfileMeasSettings(), for example, but SOME sort of measure tip as fast as possible.
        ///
        /// TipId is for the selected tip; -1 indicates no tip.
        /// 
        /// Initial transforms
        /// </summary>
        /// <param name="modelingDirectory"></param>
        /// <param name="modelID"></param>
        /// <returns></returns>
        public abstract bool EstablishInitialAddInTransforms(string modelingDirectory, string modelID);
    }
}
