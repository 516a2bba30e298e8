/*
 * View model for a scale bar. It shows the nominal length, the compensated (measured) length and
 * their ratio, along with a button and a menu action that apply the scale. Only the nominal length
 * has an edit handler, which issues a SetPropertyOrFieldCommand on the toy. The other two values
 * only read from the toy. GraphicItemsIAffect adds the physical toy's view model, and everything
 * the input bucket's view model affects, to the base set. A shared RecursionSafety ends the walk
 * when it meets cycles.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Geometry;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.ViewModels.Toys
{
	[Serializable]
    public class ScaleBarToyViewModel : MeasurementTargetViewModel<ScaleBarToy> 
   
    {
        protected ScaleBarToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
        
        public ScaleBarToyViewModel(ScaleBarToy toy, IFacade facade) : base(toy,facade)
        {
        }

        /// <summary>
        /// Starts expanded and is created once with the instance.
        /// </summary>
        [Container(Group.Details, Order = 10)]
        public ContainerDetail GeometryContainer { get; } = new ContainerDetail(){IsExpanded = true};

        public override string IconResource => "ScaleBarIcon";

        public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
        {
            // A fresh guard is made only for the outermost call; nested calls pass their own guard
            // down.
            safety = safety ?? new RecursionSafety();
            // On a repeat visit this returns an empty set at once, so a cycle between a scale bar
            // and its inputs ends instead of recursing forever.
            if (safety.HaveBeenHereBefore(this))
                return new HashSet<IToyViewModel>();

            // The base results come first, then the physical toy's view model is added when one
            // exists.
            var results = base.GraphicItemsIAffect(safety);
            var physicalViewModel = Facade.ViewModelForToy(Toy.GetActualPhysicalToy());
            if (physicalViewModel != null)
            {
                results.Add(physicalViewModel);
            }

            var inputsVm = Facade.ViewModelForToy(Toy.GetInputBucket());
            // Without an input-bucket view model, the result is the base set plus the physical
            // view model.
            if (inputsVm == null)
                return results;
            // Push and Pop bracket the descent, so this view model sits on the guard only while
            // its inputs are walked.
            safety.Push(this);
            // Called with the same safety object, so the inputs' own walk sees this view model.
            results.UnionWith(inputsVm.GraphicItemsIAffect(safety));
            safety.Pop();
            return results;
        }

        #region Nominal Length

        private LengthValue _nominalLength;
        [Property(Group.Details, hide: true, template: "TextEntryLabelLeft", order: 0
            )]
        public LengthValue NominalLength
        {
            get
            {
                if (_nominalLength == null)
                {
                    // Unlike the two values below, this one gets an OnUserChanged handler, and its
                    // last constructor argument is false where theirs is true.
                    _nominalLength = new LengthValue(
                        () => Facade,
                        () => Strings.Nominal_Length, DisplayPropertyTooltip.None, false
                    );
                    // DataSource is a lambda, so every read shows the toy's current nominal
                    // length.
                    _nominalLength.DataSource = () => Toy.NominalLength;
                    // On an edit, this builds a command that sets the toy's NominalLength to the
                    // user's BuildingValue. The property is named by a string, which must match
                    // the toy's member name.
                    _nominalLength.OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy, "NominalLength", _nominalLength.BuildingValue, Toy);
                }
                return _nominalLength;
            }
        }
        #endregion
        
        #region MeasuredLength
        
        private LengthValue _measuredLength;
        [Property(Group.Details, hide: true, template: "TextEntryLabelLeft", order: 10)]
        public LengthValue MeasuredLength
        {
            get
            {
                if (_measuredLength == null)
                {
                    // Labelled as the compensated length but bound to the toy's MeasuredLength,
                    // and no edit handler is set.
                    _measuredLength = new LengthValue(
                        () => Facade,
                        () => Strings.Compensated_Length, DisplayPropertyTooltip.None, true
                    );
                    _measuredLength.DataSource = () => Toy.MeasuredLength;
                }
                return _measuredLength;
            }
        }
        #endregion
        
        #region RatioMeasuredToNominal
        
        private UnitlessValue _ratioMeasuredToNominal;
        [Property(Group.Details, hide: true, template: "TextEntryLabelLeft", order: 20)]
        public UnitlessValue RatioMeasuredToNominal
        {
            get
            {
                if (_ratioMeasuredToNominal == null)
                {
                    _ratioMeasuredToNominal = new UnitlessValue(
                        () => Facade,
                        () => Strings.Ratio_Measured_to_Nominal, DisplayPropertyTooltip.None, true
                    );
                    // The ratio is read from the toy, not computed here.
                    _ratioMeasuredToNominal.DataSource = () => Toy.RatioMeasuredToNominal;
                }
                return _ratioMeasuredToNominal;
            }
        }
        #endregion

        #region Apply Scale
        
        private ButtonValue _applyScale;
        [Property(Group.Details, hide: true, template: "ButtonNoLabel", order: 30)]
        public ButtonValue ApplyScale
        {
            get
            {
                // The button is enabled only when the toy's computation is valid and the measured
                // length differs from the nominal length beyond tolerance. For example, a nominal
                // length of 1000 with a measured length of 1000 within tolerance leaves it
                // disabled. A click returns a new ApplyScaleBarCommand over this toy as a one-item
                // list.
                return _applyScale ?? 
                       (_applyScale = new ButtonValue(
                           () => Strings.Apply_Scale, () => Strings.Apply_Scale,
                           DisplayPropertyTooltip.None, HorizontalAlignment.Center)
                       {
                           OnUserClicked = () =>
                               new ApplyScaleBarCommand(Facade, Toy.YieldList()),
                           EnabledCheck = () => Toy.ComputationValid && !Toy.NominalLength.IsEqualWithinTolerance(Toy.MeasuredLength)
                       });
            }
        }
        #endregion

        public override List<IUserAction> GetMenuItems()
        {
            var menuItems = base.GetMenuItems();
            // The apply-scale action is added after the base menu items.
            menuItems.Add(new ApplyScaleBarUserAction(Facade));
            return menuItems;
        }
    }
}
