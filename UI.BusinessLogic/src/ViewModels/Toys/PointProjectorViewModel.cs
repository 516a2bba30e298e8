/*
 * Presents a Construction toy in the UI with its inputs group expanded and one prompted input step
 * over the toy's input bucket. It also returns null for nominal creation, the criteria-set button
 * and the actual toy. The public constructor and Restore both call CommonInit, but the
 * deserialization constructor does not, so a deserialized instance gets its expanded group only
 * once Restore runs. The inputs wrapper is built on the first read and then kept in the inherited
 * _inputBucketsWrapper field.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.CAD;
using GARSALIA.Geometry;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using GARSALIA.Instruments.Interface;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Injection;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Criteria;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class PointProjectorViewModel : ConstructionToyViewModel

    {
        /// <summary>
        /// InputsGroup is left as the base restores it here; Restore is what expands it again.
        /// </summary>
        protected PointProjectorViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        
        /// <summary>
        /// The class has no fields of its own, so only the base data is written.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public PointProjectorViewModel(Construction toy, IFacade facade) : base(toy, facade)
        {
            CommonInit();
        }

        private void CommonInit()
        {
            InputsGroup.IsExpanded = true;
        }
        
        public override void Restore()
        {
            base.Restore();
            CommonInit();
        }
        
        public override string IconResource => "ProjectorIcon";

        /// <summary>
        /// The selection step reads the toy through a lambda, so it sees whatever Toy returns at
        /// the time it runs. The header and label lambdas are evaluated when shown, so they follow
        /// the current localized strings.
        /// </summary>
        public override PromptInputsCloudEnabledWrapper InputBucketsWrapper => 
            _inputBucketsWrapper ?? (_inputBucketsWrapper = new PromptInputsCloudEnabledWrapper(Facade, Toy.GetInputBucket().YieldList(),
                new SelectPointGroupProjectorInputsStep(() => Toy).Yield(), () => Strings.PointsFeaturesText,
                () => GARSALIA.Data.Metrology.Strings.Input, () => false, null));

        /// <summary>
        /// These three members return null, so this view model offers no nominal-creation bindable,
        /// no criteria button and no actual-toy view model.
        /// </summary>
        public override CreateNominalBindable CreateNominalBindable => null;
        public MultiCriteriaButtonValue ShowCriteriaSet => null;
        public override IToyViewModel ActualToy => null;

    }
}
