/*
 * Presents an angular dimension toy in the property panel by reusing the arc view model and adding
 * a label toggle, which also governs the label-size editor. The label flag is kept on this view
 * model rather than on the toy, so it is written into the serialized state and read back from it.
 * The base special-colour flag is forced on in two cases: when the view model is built from a toy,
 * and when it is restored without that entry. A command changes the label flag by setting the
 * private field by name, so renaming _showLabel would break editing.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Interfaces;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using Point = GARSALIA.Geometry.Point;
using System.Security.Permissions;
using UI.BusinessLogic.Helpers;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    [Serializable]
    public class AngularDimensionToyViewModel : ArcToyViewModel
    {
        private BoolValue _showLabelValue;
        private bool _showLabel = true;

        protected AngularDimensionToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Restores the special-colour flag kept by a base class. When no stored value is
            // found, the flag is turned on, the same as in the toy constructor.
            if (!info.GetValue("UsingSpecialColor", out _usingSpecialColor))
                _usingSpecialColor = true;

            // When no stored value is found, labels are shown, which matches the field's initial
            // value.
            if (!info.GetValue("ShowLabel", out _showLabel))
                _showLabel = true;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Saves the label flag under the same key that the deserialization constructor reads;
            // the two keys must stay in step.
            info.AddValue("ShowLabel", _showLabel);
        }

        public AngularDimensionToyViewModel(AngularDimensionToy toy, IFacade facade)
            : base(toy, facade)
        {
            _usingSpecialColor = true; // Angular dimensions always get the dimension special color
            // A toy that is the computed nominal of its own construction starts visible.
            if (toy.GetConstructionWhoMakesMe()?.GetComputedNominal() == toy)
                VisibilityState = VisibilityState.Visible;
        }

        // Override to hide ShowDimensions for angular dimensions
        public override BoolValue ShowDimensions => null;

        public bool ShowLabel => _showLabel;

        [Property(order: 16, template: "BoolEntryLabelLeft", intersectable: true)]
        public BoolValue ShowLabelValue
        {
            get
            {
                if (_showLabelValue == null)
                {
                    // Built once on first access. The data source reads the current flag on each
                    // refresh. A change issues a command that sets _showLabel by name on this view
                    // model, so the edit goes through the facade's command path instead of
                    // assigning the field directly.
                    _showLabelValue = new BoolValue(() => Strings.Show_Label)
                    {
                        DataSource = () => _showLabel,
                        CommandWhenChanged = value =>
                            new SetViewModelPropertyCommand(Facade, this.GetPropOrField("_showLabel"), Toy,
                                toyVm => toyVm, value)
                    };
                }
                return _showLabelValue;
            }
        }

        [Property(order: 50, intersectable: true, compositeGroup: CompositeGroup.DimensionLabelSize)]
        public override LengthIterator DimensionLabelSizeValue => GetDimensionLabelSizeValue(() => _showLabel);

        [Property(order: 50, intersectable: true, compositeGroup: CompositeGroup.DimensionLabelSize)]
        public override BoolValue DimensionLabelSizeDefaultValue => GetDimensionLabelSizeDefaultValue();


        public override string IconResource => "AngularDimensionIcon";
    }
}
