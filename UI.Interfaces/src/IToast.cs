/*
 * Describes a toast notification by severity, message, title, display duration, identifier, done
 * flag and right or top placement.
 */
using System;

namespace UI.Interfaces;

public interface IToast
{
	ToastSeverity Severity { get; set; }
	string ToastMessage { get; set; }
	string ToastTitle { get; set; }
	TimeSpan ToastDuration { get; set; }
	object ToastID { get; set; }
	bool Done { get; set; }
	ToastLocation Location { get; set; }
}

public enum ToastLocation
{
	Right,
	Top,
}

public enum ToastSeverity
{
	Notification,
	Status,
	Warning,
	Error
}
