using System;

namespace UI.Scripting.Annotations
{
  /// <summary>
  /// Marks a method as the one that raises INotifyPropertyChanged.PropertyChanged for the
  /// property whose name it is given (SnippetDetails.OnPropertyChanged). A marker for code
  /// analysis only; nothing reads it at run time.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
  {
  }
}
