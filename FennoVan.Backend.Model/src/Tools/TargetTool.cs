/*
 * Models a target tool that can be targeted manually or automatically. Switching IsManualTarget
 * through its setter turns robot attachment, visibility and collision on or off together, while
 * property messages only store the flag. Drop inserts items before or after this tool in its
 * dependency container and then still passes the drop to the base tool. Both flags are copied to
 * and from the data object on load and in Convert.
 */
using System.Collections.Generic;

using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Sensors.Settings;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Tools
{
    [TypeMappingAttribute(typeof(FennoVan.Core.Data.Tools.TargetTool))]
    public class TargetTool : Tool
    {
        private bool _isAutoTarget;
        /// <summary>
        /// New tools start as manual targets; loaded tools take both flags from the data object.
        /// </summary>
        private bool _isManualTarget = true;

        internal TargetTool(IModelManager modelManager) : base(modelManager)
        {
        }

        internal TargetTool(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            if (!(item is FennoVan.Core.Data.Tools.TargetTool targetTool)) return;

            _isManualTarget = targetTool.IsManualTarget;
            _isAutoTarget = targetTool.IsAutoTarget;
        }

        public override string DefaultName { get { return "Target Tool"; } }

        public bool IsManualTarget
        {
            get { return _isManualTarget; }
            set 
            { 
                // Nothing is toggled when Set returns false, so assigning the same value again
                // leaves the three flags as they are.
                if (!Set(ref _isManualTarget, value, nameof(IsManualTarget)))
                    return;

                if (IsManualTarget)
                {
                    IsAttachedToRobot = true;
                    IsVisible = true;
                    IsColliderEnabled = true;
                }
                else
                {
                    IsAttachedToRobot = false;
                    IsVisible = false;
                    IsColliderEnabled = false;
                }
            }
        }

        public bool IsAutoTarget
        {
            get { return _isAutoTarget; }
            set { Set(ref _isAutoTarget, value, nameof(IsAutoTarget)); }
        }

        public override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            if(dropPosition != DropPosition.Inside)
            {
                // With no container, the null-conditional calls do nothing and only base.Drop
                // runs.
                var modifiableCollection = DependencyManager.MyContainer;
                if(dropPosition == DropPosition.Before)
                {
                    modifiableCollection?.InsertRangeBefore(this, dropItems);
                }
                else
                {
                    modifiableCollection?.InsertRangeAfter(this, dropItems);
                }
            }

            // Reached for every position, including Before and After after the insertion above.
            base.Drop(dropItems, dropPosition);
        }

        public virtual MeasurementSettings CreateAppropriateMeasurementSettings()
        {
            // Derived tools may return their own settings; this base version returns none.
            return null;
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if(item is FennoVan.Core.Data.Tools.TargetTool vItem)
            {
                vItem.IsManualTarget = IsManualTarget;
                vItem.IsAutoTarget = IsAutoTarget;
            }

            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case "IsManualTarget":
                    // Only the field is set here; the attachment, visibility and collider flags
                    // that the setter switches are not touched.
                    _isManualTarget = (bool)newValue;
                    break;
                case "IsAutoTarget":
                    _isAutoTarget = (bool)newValue;
                    break;
                default:
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
