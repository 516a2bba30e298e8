using GARSALIA.GraphicsPanes;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Behaviors
{
    /// <summary>
    /// This helper class offers access to some geometry creation helpers.
    /// These items are intended to be used in a graphic pane in order to aid in creating
    /// additional 3D geometry. 
    /// Example Uses:
    /// 1) Sketching - temporarily sketch some geometric objects into the density map so the operator
    /// can see them
    /// 2) Flyers - temporarily create geometry to act as a marker other simple geometry creation.
    /// </summary>
    public class SketchPad : IDisposable
    {
        #region Fields

        private readonly IGraphicsPane _graphicsPane;

        private List<IToyViewModel> _viewModels;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SketchPad");

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Create a new SketchPad on the specified graphicsPane.
        /// </summary>
        /// <param name="graphicsPane">Graphics pane on which to sketch geometry.</param>
        public SketchPad(IGraphicsPane graphicsPane)
        {
            _graphicsPane = graphicsPane;
        }

        #endregion Constructors

        #region Methods
        public void SketchViewModels(IEnumerable<IToyViewModel> viewModels)
        {
            // The previous set is kept so its graphics can be removed after the new set has been
            // drawn.
            var prevVms = _viewModels;
            // A null sequence throws here, so callers clear the sketch by passing an empty
            // sequence instead.
            _viewModels = viewModels.ToList();

            if (_viewModels is not null && _viewModels.Count > 0)
            {
                _viewModels.ForEach(vm =>
                {
                    // Sketched objects are shown highlighted but can't be selected, so the
                    // operator can't pick them.
                    vm.IsSelectable = false;
                    vm.IsGraphicallyHighlighted = true;
                });
                _graphicsPane.UpdateGraphicsForObjects(_viewModels);
            }

            // Removal happens after the update and skips objects that are also in the new set;
            // prevVms is null on the first call.
            _graphicsPane.RemoveGraphicsForObjects(prevVms?.Except(_viewModels).ToList());
        }

        public void Dispose()
        {
            // Only the current set is removed here, because earlier sets were already removed by
            // SketchViewModels.
            _graphicsPane.RemoveGraphicsForObjects(_viewModels);
            _viewModels = null;
        }
        #endregion Methods
    }
}
