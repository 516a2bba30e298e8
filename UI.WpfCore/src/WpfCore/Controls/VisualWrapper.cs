/*
 * Hosts a visual tree outside the main one. VisualTargetPresentationSource roots a visual in a
 * VisualTarget tied to a HostVisual, and VisualWrapper is a FrameworkElement with one Visual
 * child, such as that HostVisual, that XAML can fill through its Child content property.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace UI.WpfCore.Controls
{
    public class VisualTargetPresentationSource : PresentationSource
    {
        private VisualTarget _visualTarget;

        /// <summary>
        /// The VisualTarget links whatever root is set later to the given HostVisual.
        /// </summary>
        public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            _visualTarget = new VisualTarget(hostVisual);
        }

        public override Visual RootVisual
        {
            get
            {
                return _visualTarget.RootVisual;
            }

            set
            {
                Visual oldRoot = _visualTarget.RootVisual;

                // Set the root visual of the VisualTarget.  This visual will
                // now be used to visually compose the scene.
                _visualTarget.RootVisual = value;

                // Tell the PresentationSource that the root visual has
                // changed.  This kicks off a bunch of stuff like the
                // Loaded event.
                RootChanged(oldRoot, value);

                // Kickoff layout...
                UIElement rootElement = value as UIElement;

                // No parent lays out this root, so it is measured with unlimited space and
                // arranged at its desired size: a root that wants 200 by 50 gets the rect
                // 0,0,200,50.
                if (rootElement != null)
                {
                    rootElement.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    rootElement.Arrange(new Rect(rootElement.DesiredSize));
                }
            }
        }

        protected override CompositionTarget GetCompositionTargetCore()
        {
            return _visualTarget;
        }

        public override bool IsDisposed
        {
            get
            {
                // We don't implement IDisposable, so we'll always return false.
                return false;
            }
        }
    }

    [ContentProperty("Child")]
    public class VisualWrapper : FrameworkElement
    {
        /// <summary>
        /// Index 0 is the only valid index, and only while a child is set, matching a
        /// VisualChildrenCount of 0 or 1.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (_child != null &&
                 index == 0)
            {
                return _child;
            }
            else
            {
                throw new ArgumentOutOfRangeException("index");
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                if (_child == null)
                {
                    // No child.
                    return 0;
                }
                else
                {
                    // Exactly 1 child.
                    return 1;
                }
            }
        }

        public Visual Child
        {
            get
            {
                return _child;
            }

            // The old child is detached before the new one is attached, so the element holds at
            // most one visual child; assigning null leaves it with none.
            set
            {
                if (_child != null)
                {
                    RemoveVisualChild(_child);
                }

                _child = value;

                if (_child != null)
                {
                    AddVisualChild(_child);
                }
            }
        }

        private Visual _child;
    }
}
