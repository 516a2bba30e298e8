/*
 * Wraps one input slot, a Cubby, in a list of inputs. It gives the view model of the toy held in
 * the slot and a remove button that deletes the slot, and the caller decides through the delegate
 * passed in whether removal is allowed.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;

namespace UI.BusinessLogic.ViewModels.Toys
{
    public class InputWrapperItem : RefreshableVmBase
    {
        public InputWrapperItem(Cubby theCubby, Func<bool> canRemoveItem)
        {
            Holder = theCubby;
            _canRemoveItem = canRemoveItem;
        }

        public Cubby          Holder { get; }
        /// <summary>
        /// Read on every access, so it follows whatever toy the cubby holds at that moment.
        /// </summary>
        public Interfaces.Data.IToyViewModel ToyVm => Holder.GetToy().GetViewModel();
        
        ButtonValue _onRemoveFeature;
        private readonly Func<bool> _canRemoveItem;

        /// <summary>
        /// Built once. The button issues a DeleteCommand on the cubby itself, using the facade of
        /// the held toy's view model, and its enabled state comes straight from the caller's
        /// delegate.
        /// </summary>
        [Refreshable]
        public ButtonValue DeleteThisItem
        {
            get
            {
                if (_onRemoveFeature == null)
                    _onRemoveFeature = new ButtonValue(() => Localization.Strings.Remove_Feature,
                        () => Localization.Strings.Remove_Feature, DisplayPropertyTooltip.None,
                        HorizontalAlignment.Left)
                    {
                        OnUserClicked = () => new DeleteCommand(ToyVm.Facade, Holder.Yield()),
                        EnabledCheck  = _canRemoveItem
                    };
                return _onRemoveFeature;
            }
        }
    }
}
