using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using UI.Interfaces;

namespace UI.WpfCore.Behaviors
{
	/// <summary>
	/// Counts the validation errors caused by exceptions within the associated element
	/// and reports the count to its DataContext.
	/// </summary>
	public class ValidationExceptionBehavior : Behavior<FrameworkElement>
	{
		private int validationExceptionCount;

		/// <summary>
		/// Hooks the validation error event of the associated element.
		/// </summary>
		protected override void OnAttached()
		{
			// AddHandler catches errors bubbling up from child elements. Bindings raise
			// Validation.Error only when NotifyOnValidationError is true.
			AssociatedObject.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnValidationError));
		}

		private void OnValidationError(object sender, ValidationErrorEventArgs e)
		{
			// Only errors carrying an exception are counted. Errors from validation rules without
			// an exception leave the count unchanged.
			if (e.Error.Exception == null)
			{
				return;
			}

			if (e.Action == ValidationErrorEventAction.Added)
			{
				validationExceptionCount++;
			}
			else
			{
				validationExceptionCount--;
			}

			// The new count is sent after every change. It is not reported when DataContext is not
			// an IValidationExceptionHandler.
			var handler = AssociatedObject.DataContext as IValidationExceptionHandler;
			if (handler != null)
			{
				handler.ValidationExceptionsChanged(validationExceptionCount);
			}
		}
	}
}
