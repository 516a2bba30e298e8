using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using UI.WpfCore.CoreLogic;
using Timer = System.Timers.Timer;

#pragma warning disable 1591
namespace UI.WpfCore.Behaviors
{
	/// <summary>
	/// Fades the associated element out a while after a watched property changes.
	/// </summary>
	public class OpacityFadingBehavior : Behavior<UIElement>
	{
		/// <summary>
		/// Created once and reused. Interval is read only at creation, so later changes to
		/// TimeShownBeforeVanish do not reach it.
		/// </summary>
		private DispatcherTimer _showTextTimer;
		private DoubleAnimation _animation;

		/// <summary>
		/// This is dependency property that describes how long the control's text should be shown
		/// </summary>
		public static readonly DependencyProperty TimeShownBeforeVanishProperty =
			DependencyProperty.Register(nameof(TimeShownBeforeVanish), typeof (TimeSpan), typeof (OpacityFadingBehavior), new PropertyMetadata(default(TimeSpan)));

		/// <summary>
		/// This is the dependency property that describes how long it takes for the fading effect to take place. 
		/// </summary>
		public static readonly DependencyProperty VanishDelayProperty =
			DependencyProperty.Register(nameof(VanishDelay), typeof(TimeSpan), typeof(OpacityFadingBehavior), new PropertyMetadata(default(TimeSpan)));

		/// <summary>
		/// This is the text box that is calling this behavior.
		/// </summary>
		private UIElement TextBox
		{
			get { return AssociatedObject; }
		}

		/// <summary>
		/// This is how long the text itself will stay up before disappearing. 
		/// </summary>
		public TimeSpan TimeShownBeforeVanish
		{
			get { return (TimeSpan)GetValue(TimeShownBeforeVanishProperty); }
			set { SetValue(TimeShownBeforeVanishProperty, value); }
		}

		/// <summary>
		/// This is the actual time it will take the text box to fade out once the text on the text box has changed. 
		/// </summary>
		public TimeSpan VanishDelay
		{
			get { return (TimeSpan)GetValue(VanishDelayProperty); }
			set { SetValue(VanishDelayProperty, value); }
		}

		/// <summary>
		/// Backing field of ThisPropertyChangingTriggersFadeProperty
		/// </summary>
		public static readonly DependencyProperty ThisPropertyChangingTriggersFadeProperty = DependencyProperty.Register(
			nameof(ThisPropertyChangingTriggersFade), 
			typeof (object),
			typeof (OpacityFadingBehavior),
			new PropertyMetadata(null, PropertyChangedCallback));

		/// <summary>
		/// Callback for when ThisPropertyChangingTriggersFadeProperty changes.
		/// </summary>
		/// <param name="dependencyObject">Who is calling this method</param>
		/// <param name="dependencyPropertyChangedEventArgs">Arguments for the dependency property changed</param>
		private static void PropertyChangedCallback(DependencyObject dependencyObject,
			DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			// The callback is registered only on this type, so the check below always passes for
			// values set through the property.
			var input = dependencyObject as OpacityFadingBehavior;

			if (!(dependencyObject is OpacityFadingBehavior))
			{
				throw new System.InvalidOperationException("Should have at least one of these behaviors attached.");
			}

			input.StartAnimation();
		}

		/// <summary>
		/// This is a property that, when changed, will trigger the fade behavior. 
		/// </summary>
		public object ThisPropertyChangingTriggersFade
		{
			get { return GetValue(ThisPropertyChangingTriggersFadeProperty); }
			set { SetValue(ThisPropertyChangingTriggersFadeProperty, value); }
		}

		/// <summary>
		/// This method starts the animation on the text box that is fading. 
		/// </summary>
		public void StartAnimation()
		{
			// A fade that is in progress loses its handler that sets opacity to 0. It is
			// re-applied with a null BeginTime so it does not play, and its completion sets
			// opacity back to 1.
			if (_animation != null)
			{
				_animation.Completed -= CompletedAnimation;
				_animation.BeginTime = null;
				_animation.Completed += (sender, args) =>
					{
						TextBox.Opacity = 1.0d;
					};

				TextBox.BeginAnimation(UIElement.OpacityProperty, _animation, HandoffBehavior.Compose);
				_animation = null;
			}

			if (_showTextTimer == null)
			{
				_showTextTimer = new DispatcherTimer()
					{
						Interval = TimeShownBeforeVanish
					};
			}

			_showTextTimer.Tick -= OnTimerTick;
			_showTextTimer.Tick += OnTimerTick;
			_showTextTimer.Stop();
			_showTextTimer.Start();

			// The element is shown fully again until the timer fires and starts a new fade.
			TextBox.Opacity = 1.0d;
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			var timerSender = (DispatcherTimer)sender;
			timerSender.Tick -= OnTimerTick;
			timerSender.Stop();

			// With FillBehavior.Stop the animation releases Opacity at the end, so
			// CompletedAnimation must set 0 or the element would return to its base value.
			_animation = new DoubleAnimation()
				{
					To = 0.0d,
					Duration = VanishDelay,
					FillBehavior = FillBehavior.Stop
				};

			_animation.Completed += CompletedAnimation;
			// SnapshotAndReplace starts the fade from the current animated opacity and drops any
			// earlier animation on the property.
			TextBox.BeginAnimation(UIElement.OpacityProperty, _animation, HandoffBehavior.SnapshotAndReplace);
		}

		private void CompletedAnimation(object sender, EventArgs e)
		{
			TextBox.Opacity = 0.0d;
			_animation = null;
		}
	}
}
#pragma warning restore 1591
