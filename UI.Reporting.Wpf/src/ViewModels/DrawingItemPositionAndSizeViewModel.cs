/*
 * Backs the position and size panel for one or more selected drawing items, showing a combined
 * value where the items agree and writing edits to all of them. Each item's Refresh event asks the
 * facade to refresh this view model, and the registration tokens are kept until OnDispose disposes
 * them. Left, top, width and height are built lazily as MultiLengthValue wrappers over the items'
 * own values. Anchor and aspect lock are read and written across the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.Settings;

namespace UI.Reporting.Wpf.ViewModels
{
    public class DrawingItemPositionAndSizeViewModel : RefreshableVmBase
    {
        private List<DrawingItemBaseToyViewModel> _selectedItems;
        /// <summary>
        /// Registration handles for the items' Refresh events; a null item leaves a null entry,
        /// which OnDispose skips.
        /// </summary>
        private List<IDisposable> _toks = new List<IDisposable>();
        private IPropertyPanel _propsPanel;
        private LengthValue _leftValue;
        private LengthValue _topValue;
        private LengthValue _widthValue;
        private LengthValue _heightValue;
        private IFacade _facade;

        public DrawingItemPositionAndSizeViewModel(IPropertyPanel propsPanel, List<DrawingItemBaseToyViewModel> selectedItems)
        {
            _propsPanel = propsPanel;
            _selectedItems = selectedItems;
            // The facade comes from the first item, so it is null when the list is empty.
            _facade = _selectedItems?.FirstOrDefault()?.Facade;

            foreach (var item in _selectedItems)
                _toks.Add(item?.EventManager.Register(ToyVmEvent.Refresh, () =>
                {
                    _facade.RequestRefresh(this);
                }));
        }

        public AnchorPosition AnchorPos
        {
            get
            {
                // Example: items that share one anchor show that anchor; items with different
                // anchors, or no items at all, show Center.
                var returnValue = AnchorPosition.Center;

                if (_selectedItems.Count > 0)
                {
                    returnValue = _selectedItems[0].AnchorPos;

                    if (_selectedItems.Any(s => s.AnchorPos != returnValue))
                        returnValue = AnchorPosition.Center;
                }

                return returnValue;
            }
            set
            {
                foreach (var s in _selectedItems)
                    s.AnchorPos = value;

                // ProcessorRefresh raises the AnchorPos change and then runs the base refresh.
                ProcessorRefresh();
            }
        }

        [Refreshable]
        public LengthValue LeftValue
        {
            get
            {
                // Built on first read and then cached; the field is never reset here, so the
                // wrapper keeps the items given to the constructor.
                if (_leftValue == null)
                    _leftValue = new MultiLengthValue(_facade, _selectedItems.Select(s => s.LeftValue), _selectedItems.Cast<object>(), () => _propsPanel);
                return _leftValue;
            }
        }
        [Refreshable]
        public LengthValue TopValue
        {
            get
            {
                if (_topValue == null)
                    _topValue = new MultiLengthValue(_facade, _selectedItems.Select(s => s.TopValue), _selectedItems.Cast<object>(), () => _propsPanel);
                return _topValue;
            }
        }

        [Refreshable]
        public LengthValue WidthValue
        {
            get
            {
                if (_widthValue == null)
                    _widthValue = new MultiLengthValue(_facade, _selectedItems.Select(s => s.WidthValue), _selectedItems.Cast<object>(), () => _propsPanel);
                return _widthValue;
            }
        }

        [Refreshable]
        public LengthValue HeightValue
        {
            get
            {
                if (_heightValue == null)
                    _heightValue = new MultiLengthValue(_facade, _selectedItems.Select(s => s.HeightValue), _selectedItems.Cast<object>(), () => _propsPanel);
                return _heightValue;
            }
        }

        public bool LockAspectRatio
        {
            // True only when every item is locked; an empty list reads as true, as All returns on
            // no elements.
            get => _selectedItems.All(s => s.LockAspectRatio);
            set
            {
                foreach (var s in _selectedItems)
                    s.LockAspectRatio = value;
            }
        }

        protected override void OnDispose()
        {
            foreach (var d in _toks)
                d?.Dispose();
            base.OnDispose();
        }

        public override void ProcessorRefresh()
        {
            RaisePropertyChanged(nameof(AnchorPos));
            base.ProcessorRefresh();
        }
    }
}
