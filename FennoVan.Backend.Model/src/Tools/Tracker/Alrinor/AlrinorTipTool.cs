namespace FennoVan.Backend.Model.Tools.Tracker.Alrinor
{
    using System;
    using System.Linq;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Backend.Model.Primitives;
    using FennoVan.Core.Data.Tools.Tracker.Alrinor;
    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Data;

    using TransformData = LanreFen.FennoVan.Core.Math.Transform;

    /// <summary>
    /// Tracker tool with a changeable tip; the tip's offset is folded into the tool transform.
    /// </summary>
    [TypeMapping(typeof(FennoVan.Core.Data.Tools.Tracker.Alrinor.AlrinorTipTool))]
    public class AlrinorTipTool : TrackerTool
    {
        private Tip _tip;

        internal AlrinorTipTool(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal AlrinorTipTool(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            var alrinorTipTool = item as FennoVan.Core.Data.Tools.Tracker.Alrinor.AlrinorTipTool;
            if (alrinorTipTool == null)
            {
                return;
            }

            if (alrinorTipTool.Tip != null)
            {
                // Parent is set here but PhysicalParent is not, unlike the Tip setter.
                _tip = (Tip)converter.Create<Item>(alrinorTipTool.Tip);
                _tip.Parent = this;
            }
        }

        public override string DefaultName => "Alrinor Tip Tool";

        public Tip Tip
        {
            get => _tip;

            // The callback runs when Set stores a new tip, and it swaps the tip offset on the
            // tool.
            set => Set(ref _tip, value, (oldTip, newTip) => 
            {
                // A missing old tip counts as identity, so the first tip just adds its own offset.
                var offsetToInvert = oldTip?.TipOffset ?? TransformData.Identity;
                // The old tip is deleted before its offset is undone.
                oldTip?.Delete();

                // Reset the TCP Z Offset
                if (newTip == null)
                {
                    // Removing the tip undoes only the old offset and leaves the tool where it was
                    // before any tip.
                    ChangeTcpZOffset(offsetToInvert.Inverse());
                    return;
                }

                // Connect Parent and Physical Parent To 'this' (Device)
                newTip.Parent = this;
                newTip.PhysicalParent = this;

                // Ensure Tip Is Initialized
                newTip.Initialize(true);

                // Create the TCP Z Offset and Update Child Objects
                var offset = offsetToInvert.Inverse() * newTip.TipOffset;
                // The tip is initialized before the offset is applied.
                ChangeTcpZOffset(offset);
            });
        }

        protected override void OnInitializing(bool publish)
        {
            //// Call Parent Class To Initialize Base Class Properties
            base.OnInitializing(publish);

            Tip?.InitializeInternal(publish);
        }

        protected override void OnDeleting()
        {
            //// Call Parent Class To Delete Base Class Properties
            base.OnDeleting();

            Tip?.DeleteInternal();
        }

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);

            Tip?.IterateAllTopDown(actionOnItem);
        }

        /// <summary>
        /// Alters the tcp z offset for the tool.
        /// </summary>
        /// <param name="offset">
        /// The offset.
        /// </param>
        internal void ChangeTcpZOffset(TransformData offset)
        {
            // Transform The Root Object
            Transform = Transform * offset;

            // Transform all primitives
            foreach (var p in Primitives.Cast<Primitive>())
            {
                // Children are relative to the root, so they are premultiplied by the inverse to
                // stay in place.
                p.Transform = (offset.Inverse() * p.Transform);
            }

            // Transform all Faces (and their child primitives)
            foreach (var f in Faces.Cast<VisualItem>())
            {
                f.Transform = (offset.Inverse() * f.Transform);
            }
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            var alrinorTipTool = item as FennoVan.Core.Data.Tools.Tracker.Alrinor.AlrinorTipTool;
            // A null tip is not written, so the data Tip is left as it was.
            if (alrinorTipTool != null && Tip != null)
            {
                alrinorTipTool.Tip = converter.Convert<Core.Data.Tools.Tip>(Tip);
            }

            //// Call Parent Class To Convert Base Class Properties
            base.Convert(converter, item);
        }

        /// <summary>
        /// This should provide a mechanism for model hooks to perform further
        /// work on a property set.  For instance we handle resolving some keys to
        /// references here.
        /// </summary>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                // Moved references out to the tool to solve transform issues.
                case nameof(Tip):
                    // The field is set directly from the key, so the setter callback, with its
                    // offset change and old tip delete, does not run here.
                    ModelManager.TryResolve(newValue as BfKey, out _tip);
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
