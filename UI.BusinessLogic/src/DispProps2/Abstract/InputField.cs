/*
 * Model for one text box bound to a string value of a host component. Each keystroke is checked
 * through the host, and valid text is pushed at once without an undo entry. Losing focus ends the
 * edit session. If the text changed and is valid, the whole change from the text held at focus
 * gain is pushed once with an undo entry. If it is invalid, an error box is shown and the value is
 * reset. _originalText carries the text from focus gain to focus loss.
 */
namespace UI.BusinessLogic.DispProps2.Abstract
{
    using System;
    using System.ComponentModel;

    using GARSALIA.Logging;
    using UI.Injection;
    using UI.Interfaces;

    using UI.Interfaces.Data;

    public class InputField : IRefreshable, ICultureChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Text captured when focus was gained; it is null between edit sessions.
        /// </summary>
        private string _originalText;

        /// <summary>
        /// Gets the current data value being returned. Complete encapsulation.
        /// </summary>
        private readonly Func<string> _getComponentValue;

        /// <summary>
        /// The UpdateValue method must be aware of whether or not it's necessary to place 
        /// an item on the undo stack before it goes and updates. That responsibility for the
        /// encapsulation of validity sits in this class, not in UpdateValue.
        /// </summary>
        private readonly UpdateValueDelegate UpdateValue;

        private bool _isInvalid;

        private string _invalidValueErrorMessage;

        private string _bindableText;

        private bool _hasFocus;

        public InputField(Func<string> getComponentValue, UpdateValueDelegate updateValueDelegate)
        {
            _getComponentValue = getComponentValue;
            UpdateValue = updateValueDelegate;
            // The value is read once here; after that it is re-read only by Refresh.
            _bindableText = _getComponentValue();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public bool IsInvalid
        {
            get => _isInvalid;
            private set
            {
                if (value == _isInvalid)
                {
                    return;
                }

                _isInvalid = value;
                RaisePropertyChanged();
            }
        }

        public string InvalidValueErrorMessage
        {
            get => _invalidValueErrorMessage;
            private set
            {
                if (value == _invalidValueErrorMessage)
                {
                    return;
                }

                _invalidValueErrorMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The text is stored and announced before validation, so the box keeps showing exactly
        /// what was typed even when it is invalid. Invalid text is never pushed, so the component
        /// keeps its last valid value. Valid text goes through UpdateValue with placeOnUndoStack
        /// false, so typing "12" pushes "1" and then "12" without any undo entry.
        /// </summary>
        public string BindableText
        {
            get => _bindableText;
            set
            {
                _bindableText = value;
                RaisePropertyChanged();

                var isTextInvalid = IsTextInvalid(value);
                if (isTextInvalid)
                {
                    logger.Debug($"BindableText setter called with invalid value {value}");
                    return;
                }
                else
                {
                    logger.Debug($"BindableText setter called with valid value {value}, updateValue called (not placed on stack)");
                    UpdateValue(this, _originalText, value, false);
                }
            }
        }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("InputField");

        /// <summary>
        /// On gain, the current text becomes the session's original. On loss, nothing is pushed if
        /// the text is unchanged. Otherwise a valid edit is pushed once with an undo entry, from
        /// the original to the final text. An invalid edit shows an error and pushes the original
        /// back as both old and new text, with no undo entry.
        /// </summary>
        public bool HasFocus
        {
            get => _hasFocus;
            set
            {
                _hasFocus = value;
                {
                    if (value)
                    {
                        _originalText = BindableText;
                    }
                    else
                    {
                        if (BindableText != _originalText)
                        {
                            if (IsInvalid)
                            {
                                IoC.Current.Container.GetInstance<UI.Interfaces.IGarsaliaMessageBoxService>().ShowError("Invalid Value", "Invalid Value Entered", "An invalid value has been entered. Setting back to previous value.", UI.Interfaces.GarsaliaMessageBox.StartupLocation.CenterOwner);
                                UpdateValue(this, _originalText, _originalText, false);   // Reset the value back to the previous
                                IsInvalid = false;      // Take the error out of this box so it doesn't blink.
                                InvalidValueErrorMessage = null;
                            }
                            else
                            {
                                UpdateValue(this, _originalText, BindableText, true);
                            }
                        }

                        // Cleared so the next focus gain starts a new session.
                        _originalText = null;
                    }

                    logger.Debug($"_originalText is now {_originalText}");
                }
            }
        }

        private bool IsTextInvalid(string value)
        {
            // The update delegate must be an instance method on an object that implements
            // IInputFieldHost<string>; otherwise this cast or call throws. A null message means
            // the text is valid.
            InvalidValueErrorMessage = ((IInputFieldHost<string>)UpdateValue.Target).IsComponentValid(value);
            IsInvalid = InvalidValueErrorMessage != null;
            return IsInvalid;
        }

        public void ProcessorRefresh()
        {
            Refresh();
        }

        public void OnCultureChanged()
        {
            this.Refresh();
        }

        /// <summary>
        /// Writes the field directly instead of using the setter, so a refresh neither validates
        /// nor calls UpdateValue.
        /// </summary>
        private void Refresh()
        {
            _bindableText = _getComponentValue();
            RaisePropertyChanged(nameof(this.BindableText));
        }

        /// <summary>
        /// placeOnUndoStack is true only for the single push made when focus is lost after a valid
        /// change.
        /// </summary>
        public delegate void UpdateValueDelegate(InputField field, string originalText, string newText, bool placeOnUndoStack);
    }
}
