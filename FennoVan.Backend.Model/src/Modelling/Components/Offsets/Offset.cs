namespace FennoVan.Backend.Model.Modelling.Components.Offsets
{
    using FennoVan.Backend.Model.Attributes;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Core.Data.Modelling.Components.Offsets;
    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Math;
    using Data = FennoVan.Core.Data;

    /// <summary>
    /// The transformation of a link.
    /// </summary>
    [AllowNonUniqueName]
    [TypeMapping(typeof(Data.Modelling.Components.Offsets.Offset))]
    public abstract class Offset : Item
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Offset" /> class.
        /// </summary>
        /// <param name="modelManager">The model manager to use.</param>
        internal Offset(IModelManager modelManager)
            : base(modelManager)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Offset" /> class.
        /// </summary>
        /// <param name="modelManager">The model manager to use.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="item">The item.</param>
        /// <param name="keepDataId">if set to <c>true</c> [keep data identifier].</param>
        internal Offset(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
        }
        #endregion
        
        #region Attributes

        /// <summary>
        /// Gets the default name prefix for this item.
        /// </summary>
        /// <value>
        /// The default name prefix for this item.
        /// </value>
        public override string DefaultName => "Offset";
        #endregion

        #region Model methods

        /// <summary>
        /// Gets the parent <see cref="Link"/>.
        /// </summary>
        /// <value>
        /// The <see cref="Link" />.
        /// </value>
        internal Link ParentLink => (Link)this.Parent;
        #endregion
        
        #region Implementation

        /// <summary>
        /// Notifies the offset changed.
        /// </summary>
        protected void NotifyOffsetChanged()
        {
            // This casts Parent to Link, so the offset must already be attached to a link before
            // any property that notifies is changed.
            this.ModelManager.ScheduleUpdate(this.ParentLink);
        }
        #endregion

        /// <summary>
        /// The offset without calibration corrections.
        /// </summary>
        public abstract Transform GetNominalOffset();

        /// <summary>
        /// The offset with the calibration parameters added, when present.
        /// </summary>
        public abstract Transform GetCalibratedOffset();
    }
}
