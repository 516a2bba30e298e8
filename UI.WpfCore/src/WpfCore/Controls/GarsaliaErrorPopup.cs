/*
 * Shows a message popup centred on its placement target and lifted above it, which closes itself
 * after FadeoutDelay seconds or when clicked. Each time it opens, OnOpened resets the child's
 * opacity, moves the popup, stops any old timers and builds new ones. The fade timer fires one
 * second before the removal timer and runs a one-second opacity animation on the child. The
 * removal timer then closes the popup. A delay of 0 starts no timers, so only a mouse press closes
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace UI.WpfCore.Controls
{
    public class GarsaliaErrorPopup : Popup
    {
        public static readonly DependencyProperty FadeoutDelayProperty =
            DependencyProperty.Register(nameof(FadeoutDelay), typeof(int), typeof(GarsaliaErrorPopup),
                new PropertyMetadata(2));

        private DispatcherTimer fadeTimer;
        private DispatcherTimer removeTimer;

        public GarsaliaErrorPopup()
        {
            Opened += OnOpened;
            MouseDown += OnMouseDown;
            Closed += OnClosed;

            Placement = PlacementMode.Center;
            AllowsTransparency = true;
        }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public int FadeoutDelay
        {
            get => (int) GetValue(FadeoutDelayProperty);
            set => SetValue(FadeoutDelayProperty, value);
        }

        private void OnClosed(object sender, EventArgs eventArgs)
        {
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Stops any pending timers before closing, so a fade or close from this opening cannot
            // fire after the user dismissed it.
            ResetTimers();
            IsOpen = false;
        }

        private void ResetTimers()
        {
            fadeTimer?.Stop();
            removeTimer?.Stop();
        }

        private void OnOpened(object sender, EventArgs eventArgs)
        {
            var inner = Child as FrameworkElement;
            // Sets the child's base opacity back to full before any new fade starts.
            if (inner != null) inner.Opacity = 1.0d;

            var rowHeight = (PlacementTarget as FrameworkElement)?.ActualHeight ?? 0d;
            // Centred placement puts the popup over the target, so this shifts it up by the
            // target's height plus 2. For example, a 20-pixel row gives a VerticalOffset of -22.
            // With no FrameworkElement target the offset is just -2.
            VerticalOffset = rowHeight * -1d - 2d; //show above it

            ResetTimers();

            if (FadeoutDelay == 0) return; // optionally can be manually closed.

            // handle the creation of the removal timers.
            removeTimer = new DispatcherTimer
                {Interval = TimeSpan.FromSeconds(FadeoutDelay)};

            // With a delay of 3, the fade starts at 2 seconds and finishes at 3, when the popup
            // closes. With a delay of 1, no fade timer is made and the popup just closes after 1
            // second.
            if (FadeoutDelay > 1 && inner != null)
            {
                // if we can fade out - and have a delay greater than 1 to allow the animation to play out
                fadeTimer = new DispatcherTimer
                    {Interval = TimeSpan.FromSeconds(FadeoutDelay - 1)};
                fadeTimer.Start();

                fadeTimer.Tick += (a, b) =>
                {
                    // FillBehavior.Stop drops the animated value when the animation ends, so
                    // opacity returns to its base value just as the removal timer closes the
                    // popup.
                    var animation = new DoubleAnimation {From = 1.0, To = 0.0, Duration = new Duration(TimeSpan.FromSeconds(1.0d)), FillBehavior = FillBehavior.Stop};
                    inner.BeginAnimation(OpacityProperty, animation);
                    fadeTimer.Stop();
                };
            }

            removeTimer.Start();
            // close the popup after the removal timer has completed
            removeTimer.Tick += (a, b) =>
            {
                IsOpen = false;
                removeTimer.Stop();
            };
        }
    }
}
