/*
 * Base for modeling add-ins that builds instrument kinematics from a model and pushes the
 * resulting CAD-to-base transforms to the host. A model is accepted directly through
 * AcceptModelAndBuildKinematics or, if that throws, parsed from a file in
 * EstablishInitialAddInTransforms. Both paths create the kinematic wrapper, compute its transforms
 * and report them through the registered handler. The transform accessors below read the wrapper
 * built by those calls.
 */
using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    public class InstrumentModelingAddInViewWrapper : ModelAddInView
    {
        /// <summary>
        /// This must be completed by viable derived class, parsed from the input model file
        /// </summary>
        protected InstrumentModelKinematicWrapper _modelKinematics;
        /// <summary>
        /// For HostCallback methods
        /// </summary>
        protected ModelHostEventHandlers _hostModelingEventHandlers;


        public InstrumentModelingAddInViewWrapper()
        {
            _modelKinematics = null;
        }

        public override void RegisterModelEventHandler(ModelHostEventHandlers handler)
        {
            _hostModelingEventHandlers = handler;
        }

     
        public void OnInstrumentModelUpdate(List<NTransform> transforms)
        {
            // Updates are dropped, not queued, while no host handler is registered.
            if (_hostModelingEventHandlers == null) return;
            _hostModelingEventHandlers.OnInstrumentModelUpdate(transforms);
        }

        /// <summary>
        /// Returns an empty list instead of null before kinematics exist, so callers can iterate
        /// without checks.
        /// </summary>
        public IList<NTransform> GetLinkTransforms()
        {
            IList<NTransform> swapMe = null;
            if (_modelKinematics == null)
                swapMe = new List<NTransform>();
            else
                swapMe = _modelKinematics.GetLinkTransforms();
            return swapMe;
        }

        public void UpdateModelTransforms()
        {
            if (_modelKinematics != null)
                _modelKinematics.UpdateModelTransforms();
        }

        /// <summary>
        /// Needs kinematics built first: unlike the methods above, it reads _modelKinematics
        /// without a null check.
        /// </summary>
        public void UpdateAndPushModelTransforms()
        {
            this.UpdateModelTransforms();
            this.OnInstrumentModelUpdate(_modelKinematics.GetCADToBaseTransforms().ToList());
        }
        #region Proxies

        public override string GetModelFileName()
        {
            return string.Empty;
        }

        public override bool AcceptModelAndBuildKinematics(InstrumentModel model, string modelingDirectory,
            string modelId)
        {
            try
            {
                this._modelKinematics = new InstrumentModelKinematicWrapper(model);
                this._modelKinematics.UpdateModelTransforms();
                // The model keeps a thread-safe copy of the transforms, and the host receives a
                // separate list built from it; with a null model, the host receives null.
                if (model != null)
                    model.CadGroupToBase = new GarsaliaThreadSafeList<NTransform>(_modelKinematics.GetCADToBaseTransforms());
                OnInstrumentModelUpdate(model != null ? new List<NTransform>(model.CadGroupToBase) : null);
                    //note we have no way of establishing the actual error here but then we have no control of the ordering
                //of fabrication and meas tipID at this point, so emphasize the connection success.
                return true;
            }
            catch (Exception)
            {
                // Any failure falls back to loading the model file, and false is returned even
                // when that fallback succeeds.
                this.EstablishInitialAddInTransforms(modelingDirectory, modelId);
                return false;
            }
        }

        public override bool EstablishInitialAddInTransforms(string modelingDirectory, string modelID)
        {
            bool returner = false;
            // When the file import fails nothing changes: false is returned and _modelKinematics
            // keeps whatever it held.
            if (InstrumentModelFileParser.ImportLstFile(System.IO.Path.Combine(modelingDirectory, GetModelFileName())))
            {
                InstrumentModel model = null;
                // A null or empty id takes the first parsed model; otherwise the model is looked
                // up by that id.
                if (String.IsNullOrEmpty(modelID))
                    model = InstrumentModelFileParser.Model.First().Value;
                else
                    model = InstrumentModelFileParser.Model[modelID];

                _modelKinematics = new InstrumentModelKinematicWrapper(model);
                _modelKinematics.UpdateModelTransforms();
                
                OnInstrumentModelUpdate(_modelKinematics.GetCADToBaseTransforms().ToList());
                returner = true;
            }
            return returner;
        }
        #endregion Proxies
    }
}
