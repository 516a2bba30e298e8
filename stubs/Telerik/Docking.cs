// Stand-in for Telerik UI for WPF Docking (RadDocking, RadPane, RadPaneGroup, RadSplitContainer, ToolWindow,
// DockingPanesFactory, layout save/load): keeps panes in plain WPF items controls; the layout file is a list of
// serialization tags and hidden flags. No drag-docking, compass or floating windows are drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Telerik.Windows;
using Telerik.Windows.Controls.Docking;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs()
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}

namespace Telerik.Windows.Controls
{
    public enum DockState
    {
        DockedLeft,
        DockedBottom,
        DockedRight,
        DockedTop,
        FloatingDockable,
        FloatingOnly
    }

    public class RadPane : HeaderedContentControl
    {
        private bool _isHidden;
        private bool _isFloating;

        /// <summary>
        /// Hiding only flips the flag and calls OnStateChange, so the pane stays in its group and
        /// on screen; in Telerik a hidden pane is taken out of view.
        /// </summary>
        public bool IsHidden
        {
            get => _isHidden;
            set
            {
                if (_isHidden == value)
                    return;
                _isHidden = value;
                OnStateChange(new RadRoutedEventArgs());
            }
        }

        public bool IsFloating => _isFloating;
        /// <summary>
        /// IsActive and CanUserPin are only stored; in Telerik, activating a pane makes it the
        /// docking's ActivePane.
        /// </summary>
        public bool IsActive { get; set; }
        public bool CanUserPin { get; set; } = true;
        public DataTemplate ContextMenuTemplate { get; set; }
        public RadPaneGroup PaneGroup => Parent as RadPaneGroup;

        /// <summary>
        /// Only sets IsFloating and calls OnStateChange. No ToolWindow is made and the pane stays
        /// in its group, unlike Telerik, which moves the pane into a floating tool window.
        /// </summary>
        public void MakeFloatingDockable()
        {
            _isFloating = true;
            OnStateChange(new RadRoutedEventArgs());
        }

        protected virtual void OnStateChange(RadRoutedEventArgs args)
        {
        }
    }

    public class RadPaneGroup : ItemsControl, ISplitItem
    {
        public FrameworkElement Control => this;
        public RadSplitContainer ParentContainer => Parent as RadSplitContainer;

        public IEnumerable<RadPane> EnumeratePanes() => Items.OfType<RadPane>();
    }

    public class RadSplitContainer : ItemsControl, ISplitItem
    {
        /// <summary>
        /// Only stored; nothing places the container by it, whereas Telerik docks a root split
        /// container at the given side.
        /// </summary>
        public DockState InitialPosition { get; set; }
        public FrameworkElement Control => this;

        public IEnumerable<RadPane> EnumeratePanes() => Items.OfType<ISplitItem>().SelectMany(i => i.EnumeratePanes());
    }

    /// <summary>Creates, adds and removes the panes of a docking bound to PanesSource.</summary>
    public class DockingPanesFactory
    {
        protected internal virtual RadPane CreatePaneForItem(RadDocking radDocking, object item) => new RadPane { DataContext = item, Content = item };

        protected internal virtual void AddPane(RadDocking radDocking, RadPane pane)
        {
            var group = radDocking.SplitItems.OfType<RadPaneGroup>().FirstOrDefault();
            if (group == null)
            {
                group = new RadPaneGroup();
                radDocking.Items.Add(group);
            }
            group.Items.Add(pane);
        }

        protected internal virtual RadPane GetPaneFromItem(RadDocking docking, object item) =>
            item as RadPane ?? docking.Panes.FirstOrDefault(p => ReferenceEquals(p.DataContext, item) || ReferenceEquals(p.Content, item));

        protected internal virtual void RemovePane(RadPane pane)
        {
            (pane.Parent as ItemsControl)?.Items.Remove(pane);
        }
    }

    public class RadDocking : ItemsControl
    {
        public static readonly DependencyProperty DocumentHostProperty =
            DependencyProperty.Register(nameof(DocumentHost), typeof(object), typeof(RadDocking), new PropertyMetadata(null, OnDocumentHostChanged));

        /// <summary>The content shown in the docking's document area (UI.Scripting.Wpf's script editor); a logical child, so it takes the docking's DataContext.</summary>
        public object DocumentHost
        {
            get => GetValue(DocumentHostProperty);
            set => SetValue(DocumentHostProperty, value);
        }

        private static void OnDocumentHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var docking = (RadDocking)d;
            if (e.OldValue != null)
                docking.RemoveLogicalChild(e.OldValue);
            if (e.NewValue != null)
                docking.AddLogicalChild(e.NewValue);
        }

        public static readonly DependencyProperty SerializationTagProperty =
            DependencyProperty.RegisterAttached("SerializationTag", typeof(string), typeof(RadDocking));
        public static readonly DependencyProperty ExcludedFromLayoutSaveProperty =
            DependencyProperty.RegisterAttached("ExcludedFromLayoutSave", typeof(bool), typeof(RadDocking));
        /// <summary>
        /// FloatingLocation and FloatingSize are only stored, because no floating windows exist in
        /// this stub; in Telerik they place and size a floated pane's tool window.
        /// </summary>
        public static readonly DependencyProperty FloatingLocationProperty =
            DependencyProperty.RegisterAttached("FloatingLocation", typeof(Point), typeof(RadDocking));
        public static readonly DependencyProperty FloatingSizeProperty =
            DependencyProperty.RegisterAttached("FloatingSize", typeof(Size), typeof(RadDocking));

        public static string GetSerializationTag(DependencyObject d) => (string)d.GetValue(SerializationTagProperty);
        public static void SetSerializationTag(DependencyObject d, string value) => d.SetValue(SerializationTagProperty, value);
        public static bool GetExcludedFromLayoutSave(DependencyObject d) => (bool)d.GetValue(ExcludedFromLayoutSaveProperty);
        public static void SetExcludedFromLayoutSave(DependencyObject d, bool value) => d.SetValue(ExcludedFromLayoutSaveProperty, value);
        public static Point GetFloatingLocation(DependencyObject d) => (Point)d.GetValue(FloatingLocationProperty);
        public static void SetFloatingLocation(DependencyObject d, Point value) => d.SetValue(FloatingLocationProperty, value);
        public static Size GetFloatingSize(DependencyObject d) => (Size)d.GetValue(FloatingSizeProperty);
        public static void SetFloatingSize(DependencyObject d, Size value) => d.SetValue(FloatingSizeProperty, value);

        public static readonly DependencyProperty PanesSourceProperty =
            DependencyProperty.Register(nameof(PanesSource), typeof(IEnumerable), typeof(RadDocking), new PropertyMetadata(null, OnPanesSourceChanged));

        /// <summary>Items the docking makes panes for through DockingPanesFactory; adding or removing an item adds or removes its pane.</summary>
        public IEnumerable PanesSource
        {
            get => (IEnumerable)GetValue(PanesSourceProperty);
            set => SetValue(PanesSourceProperty, value);
        }

        private static void OnPanesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var docking = (RadDocking)d;
            if (e.OldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= docking.OnPanesSourceCollectionChanged;
            if (e.OldValue is IEnumerable removed)
                foreach (var item in removed)
                    docking.RemovePaneForItem(item);
            if (e.NewValue is IEnumerable added)
                foreach (var item in added)
                    docking.AddPaneForItem(item);
            if (e.NewValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += docking.OnPanesSourceCollectionChanged;
        }

        private void OnPanesSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                    RemovePaneForItem(item);
            if (e.NewItems != null)
                foreach (var item in e.NewItems)
                    AddPaneForItem(item);
        }

        private void AddPaneForItem(object item)
        {
            var pane = DockingPanesFactory.CreatePaneForItem(this, item);
            DockingPanesFactory.AddPane(this, pane);
        }

        private void RemovePaneForItem(object item)
        {
            var pane = DockingPanesFactory.GetPaneFromItem(this, item);
            if (pane != null)
            {
                DockingPanesFactory.RemovePane(pane);
                Close?.Invoke(this, new StateChangeEventArgs(new[] { pane }));
            }
        }

        public RadPane ActivePane { get; set; }
        public DockingPanesFactory DockingPanesFactory { get; set; } = new DockingPanesFactory();

        public IEnumerable<ISplitItem> SplitItems => Items.OfType<ISplitItem>().SelectMany(Flatten);

        public IEnumerable<RadPane> Panes => Items.OfType<ISplitItem>().SelectMany(i => i.EnumeratePanes());

        /// <summary>
        /// ToolWindowCreated, PaneStateChange, ActivePaneChanged, Show and PreviewShowCompass are
        /// never raised by this stub, and setting ActivePane raises nothing; Telerik raises them as
        /// panes float, change state, activate, show and are dragged. Only Close,
        /// ElementLayoutCleaning and ElementLoaded fire here.
        /// </summary>
        public event EventHandler<ElementCreatedEventArgs> ToolWindowCreated;
        public event EventHandler<LayoutSerializationCleaningEventArgs> ElementLayoutCleaning;
        public event EventHandler<LayoutSerializationEventArgs> ElementLoaded;
        public event EventHandler<StateChangeEventArgs> Close;
        public event EventHandler<RadRoutedEventArgs> PaneStateChange;
        public event EventHandler<ActivePangeChangedEventArgs> ActivePaneChanged;
        public event EventHandler<StateChangeEventArgs> Show;
        public event EventHandler<PreviewShowCompassEventArgs> PreviewShowCompass;

        private static IEnumerable<ISplitItem> Flatten(ISplitItem item)
        {
            yield return item;
            if (item is ItemsControl items)
                foreach (var child in items.Items.OfType<ISplitItem>().SelectMany(Flatten))
                    yield return child;
        }

        /// <summary>Writes each tagged pane's tag and hidden flag as XML.</summary>
        public void SaveLayout(Stream destination)
        {
            // Each pane's tag and hidden flag are the only things written; Telerik's layout XML
            // also records split containers, groups, sizes and floating windows.
            var root = new XElement("RadDocking",
                Panes.Where(p => !GetExcludedFromLayoutSave(p) && GetSerializationTag(p) != null)
                     .Select(p => new XElement("RadPane", new XAttribute("SerializationTag", GetSerializationTag(p)),
                                               new XAttribute("IsHidden", p.IsHidden))));
            root.Save(destination);
        }

        /// <summary>Restores the hidden flags saved by SaveLayout, then raises ElementLoaded for each pane.</summary>
        public void LoadLayout(Stream source, bool raiseEventsIfNoSerializationTag)
        {
            var saved = XElement.Load(source).Elements("RadPane")
                                .ToDictionary(e => (string)e.Attribute("SerializationTag"), e => (bool)e.Attribute("IsHidden"));
            foreach (var pane in Panes.ToList())
            {
                var tag = GetSerializationTag(pane);
                // A pane gets ElementLayoutCleaning when it has no tag, or when its tag is absent
                // from the file and raiseEventsIfNoSerializationTag is true. The pane is never
                // removed, whatever Cancel is set to. In Telerik, a cleaning that is not canceled
                // removes the element.
                if (tag != null && saved.TryGetValue(tag, out var hidden))
                    pane.IsHidden = hidden;
                else if (tag == null || raiseEventsIfNoSerializationTag)
                    ElementLayoutCleaning?.Invoke(this, new LayoutSerializationCleaningEventArgs(pane, tag));
                ElementLoaded?.Invoke(this, new LayoutSerializationEventArgs(pane, tag));
            }
        }
    }
}

namespace Telerik.Windows.Controls.Docking
{
    public enum DockPosition
    {
        Center,
        Left,
        Top,
        Right,
        Bottom
    }

    public interface ISplitItem
    {
        FrameworkElement Control { get; }
        IEnumerable<RadPane> EnumeratePanes();
    }

    public class ToolWindow : Window
    {
    }

    public class Compass : Control
    {
        public bool IsCenterIndicatorVisible { get; set; } = true;
        public bool IsLeftIndicatorVisible { get; set; } = true;
        public bool IsTopIndicatorVisible { get; set; } = true;
        public bool IsRightIndicatorVisible { get; set; } = true;
        public bool IsBottomIndicatorVisible { get; set; } = true;
    }

    public class PreviewShowCompassEventArgs : RadRoutedEventArgs
    {
        public PreviewShowCompassEventArgs(RadPaneGroup targetGroup, ISplitItem draggedElement, Compass compass)
        {
            TargetGroup = targetGroup;
            DraggedElement = draggedElement;
            Compass = compass;
        }

        public RadPaneGroup TargetGroup { get; }
        public object DraggedElement { get; }
        public Compass Compass { get; }
    }

    public class ElementCreatedEventArgs : EventArgs
    {
        public ElementCreatedEventArgs(DependencyObject createdElement)
        {
            CreatedElement = createdElement;
        }

        public DependencyObject CreatedElement { get; }
    }

    public class LayoutSerializationEventArgs : EventArgs
    {
        public LayoutSerializationEventArgs(DependencyObject affectedElement, string serializationTag)
        {
            AffectedElement = affectedElement;
            AffectedElementSerializationTag = serializationTag;
        }

        public DependencyObject AffectedElement { get; }
        public string AffectedElementSerializationTag { get; }
    }

    public class LayoutSerializationCleaningEventArgs : LayoutSerializationEventArgs
    {
        public LayoutSerializationCleaningEventArgs(DependencyObject affectedElement, string serializationTag)
            : base(affectedElement, serializationTag)
        {
        }

        /// <summary>Set to keep the element instead of removing it from the loaded layout.</summary>
        public bool Cancel { get; set; }
    }

    public class StateChangeEventArgs : RadRoutedEventArgs
    {
        public StateChangeEventArgs(IEnumerable<RadPane> panes)
        {
            Panes = panes;
        }

        public IEnumerable<RadPane> Panes { get; }
    }

    public static class DockingExtensions
    {
        /// <summary>The tool window hosting the element, or null when it is docked in the main window.</summary>
        public static ToolWindow GetParentToolWindow(this DependencyObject element) => Window.GetWindow(element) as ToolWindow;
    }
}

namespace Telerik.Windows.Controls.Docking
{
    /// <summary>The docking's active pane changed from OldPane to NewPane.</summary>
    public class ActivePangeChangedEventArgs : RadRoutedEventArgs
    {
        public RadPane NewPane { get; set; }
        public RadPane OldPane { get; set; }
    }
}
