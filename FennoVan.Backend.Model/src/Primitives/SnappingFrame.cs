using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;
using CoreItem = FennoVan.Core.Data.Item;
using CoreSnappingFrame = FennoVan.Core.Data.Primitives.SnappingFrame;

namespace FennoVan.Backend.Model.Primitives
{
    /// <summary>
    /// Represents a snapping frame in <see cref="IModel"/>.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(CoreSnappingFrame))]
    public class SnappingFrame : Frame
    {
        /// <summary>
        /// Field for <see cref="Mode"/>.
        /// </summary>
        private SnappingMode _mode = SnappingMode.SnapUp;

        /// <summary>
        /// Initializes a new instance of the <see cref="SnappingFrame"/> class.
        /// </summary>
        /// <param name="modelManager">The model manager.</param>
        internal SnappingFrame(IModelManager modelManager)
            : base(modelManager)
        {   
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SnappingFrame"/> class.
        /// </summary>
        /// <param name="modelManager">The Model manager.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The data item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep dataId the same <see cref="CoreItem.DataId"/>].</param>
        internal SnappingFrame(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Any other item type leaves the mode at its default of SnapUp.
            var coreItem = item as CoreSnappingFrame;
            if (coreItem == null)
            {
                return;
            }

            this._mode = coreItem.Mode;
        }

        /// <summary>
        /// Gets the default name of this instance.
        /// </summary>
        /// <value>
        /// The default name.
        /// </value>
        public override string DefaultName => "Snapping Frame";

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        public SnappingMode Mode
        {
            get => this._mode;

            // Mode changes are published but do not notify feature dependees, since the outline
            // does not depend on the mode.
            set => this.Set(ref this._mode, value, nameof(this.Mode));
        }

        /// <summary>
        /// Writes the mode only into snapping frame items, then lets the frame base write shared
        /// fields.
        /// </summary>
        internal override void Convert(ModelToDataConverter converter, CoreItem item)
        {
            var dataItem = item as CoreSnappingFrame;
            if (dataItem != null)
            {
                dataItem.Mode = this.Mode;
            }

            base.Convert(converter, item);
        }

        /// <inheritdoc />
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(this.Mode): 
                    // The cast assumes the new value arrives as a boxed SnappingMode.
                    this._mode = (SnappingMode)newValue; 
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
