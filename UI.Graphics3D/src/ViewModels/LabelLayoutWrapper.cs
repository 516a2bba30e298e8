using System;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Injection;
using UI.Interfaces.UI;

namespace UI.Graphics3D.ViewModels
{
    /// <summary>
    /// Keeps the last callout layout of a pane. A scene update hands in a new engine; the layout
    /// is computed again only when the engine says the labels moved or got uglier, and the
    /// result is written back to the callouts as positions relative to the pane.
    /// </summary>
    public class LabelLayoutWrapper : IDisposable
    {
        private readonly GraphicsPaneViewModel _paneVm;
        private readonly object _lock = new object();
        private LabelLayoutEngine _lastEngine;

        public LabelLayoutWrapper(GraphicsPaneViewModel paneVm)
        {
            _paneVm = paneVm;
        }

        /// <summary>Forgets the last layout, so the next scene update lays the callouts out again.</summary>
        public void Reset()
        {
            lock (_lock)
            {
                _lastEngine = null;
            }
        }

        public void OnGraphicsUpdate(LabelLayoutEngine newEngine)
        {
            LabelLayoutSet result;
            lock (_lock)
            {
                if (_lastEngine != null && !_lastEngine.IsComputationRequired(newEngine))
                {
                    return;
                }
                result = newEngine.ComputeLayout();
                if (result == null)
                {
                    return;
                }
                newEngine.LabelSet = result;
                _lastEngine = newEngine;
            }

            var size = IoC.GetInstance<IBorderHelper>()?.GetActualSize(_paneVm.GraphicsPane?.AttachPoint);
            if (size == null || size.Value.Width <= 0 || size.Value.Height <= 0)
            {
                return;
            }
            foreach (var item in result.labels)
            {
                if (item.sourceData is GARSALIA.Data.Framework.Toy toy && _paneVm.Facade.ViewModelForToy(toy) is CalloutToyViewModelBase callout)
                {
                    callout.ViewRelativeLeft = item.labelRect.TopLeft.x / size.Value.Width;
                    callout.ViewRelativeTop = item.labelRect.TopLeft.y / size.Value.Height;
                }
            }
        }

        public void Dispose()
        {
            Reset();
        }
    }
}
