/*
 * Modeling contract: the host hands the add-in an InstrumentModel, a modeling directory and a
 * model ID, and transform lists come back through the registered IModelEventHandler. IRemoteGui,
 * declared alongside, only has the add-in activate its main GUI.
 */
using System.AddIn.Contract;
using System.Collections.Generic;
using GARSALIA.Core;

namespace GARSALIA.Instruments.Contract
{
    public interface IModel : IContract
    {
        bool Alive { get; }
        string GetModelFileName();
        void RegisterModelEventHandler(IModelEventHandler handlerHostObj);
        bool AcceptModelAndBuildKinematics(InstrumentModel model, string modelingDirectory, string modelId);
        bool EstablishInitialAddInTransforms(string modelingDirectory, string modelID);
    }

    public interface IModelEventHandler : IContract
    {
        void OnInstrumentModelUpdate(List<NTransform> transforms);
    }

    public interface IRemoteGui : IContract
    {
        bool Alive { get; }
        bool ActivateMainGui();
    }
}
