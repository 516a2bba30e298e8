/*
 * A free-text property whose text is shown and edited through BindableText. An accepted edit
 * stores the text and notifies; outside refresh it also runs the user-change command and clears
 * InEdit once that completes. Text refused by ValidChange stays as typed with an error until focus
 * changes. Refresh loads the text from the data source and sets the read-only state from it.
 */
using System.Diagnostics;
using GARSALIA.Data.Framework;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.DisplayProperties
{
    [DebuggerDisplay("{" + nameof(BindableText) + "}")]
    public class TextValue : TextEntryValue<string, string>, ITextValue
    {
        private bool _inEdit;
        private bool _hasFocus;
        private string _proposedValue;
        public TextValue(System.Func<IFacade> facade, System.Func<string> label, DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None, bool isReadOnly = false)
            : base(facade, label, tooltip, isReadOnly)
        {
        }

        public override bool HasFocus
        {
            get => _hasFocus;
            set
            {
                if (_hasFocus == value)
                    return;

                _hasFocus = value;
                // A focus change discards any refused entry and its error, so the stored text is
                // shown again.
                _proposedValue = null;
                DisplayValueIsInvalid = false;
                InvalidValueText = null;
                RaisePropertyChanged(nameof(HasFocus));
                RaisePropertyChanged(nameof(BindableText));
            }
        }

        /// <summary>
        /// Returns whatever BindableText shows, which can be refused text or the multiple-values
        /// text.
        /// </summary>
        public override string BuildingValue => BindableText;

        /// <summary>
        /// A write-only path that sets the text and notifies without validation or any command.
        /// </summary>
        public string DisplayValue
        {
            set
            {
                _bindableText = value;
                RaisePropertyChanged(nameof(BindableText));
            }
        }

        public bool InEdit { get { return _inEdit; } set { _inEdit = value; RaisePropertyChanged(nameof(InEdit)); } }

        public override string BindableText
        {
            get
            {
                if (RepresentsDifferentValues)
                {
                    return HasFocus ? DataValue<string>.MultipleValuesText : MultipleWatermark;
                }

                return DisplayValueIsInvalid ? _proposedValue : _bindableText;
            }
            set
            {
                // Re-entering the stored text is ignored unless a refused entry is pending, in
                // which case the entry replaces it.
                if (!DisplayValueIsInvalid && value == _bindableText)
                    return;

                // Validation is skipped during refresh, so data-source text is accepted as is.
                if (!InRefresh)
                {
                    InvalidValueText = ValidChange?.Invoke(value);
                    if (InvalidValueText != null)
                    {
                        _proposedValue = value;
                        DisplayValueIsInvalid = true;
                        RaisePropertyChanged(nameof(BindableText));
                        return;
                    }
                }

                DisplayValueIsInvalid = false;
                _bindableText = value;
                RaisePropertyChanged(nameof(BindableText));

                UpdateValue(value);
            }
        }

        /// <summary>
        /// Being async void, the setter does not wait for it. InEdit is reset after the command
        /// finishes, or at once when there is no command, but not during refresh.
        /// </summary>
        private async void UpdateValue(string newValue)
        {
            if (InRefresh)
                return;

            var tempToken = OnUserChanged?.Invoke();
            if (tempToken != null)
            {
                UpdateCommandDescriptionIfNeeded(tempToken);

                await tempToken.Run();
            }

            InEdit = false;
        }

        protected override void OnRefresh()
        {
            BindableText = DataSource();
            // With no text, read-only follows _trueReadOnly while enabled and is true while
            // disabled; with text, it follows _trueReadOnly.
            IsReadOnly = BindableText == null && IsEnabled
                ? _trueReadOnly
                : BindableText == null || _trueReadOnly;
            base.OnRefresh();
        }

        public override void OnCultureChanged()
        {
            // Reloads the text before the base culture handling runs.
            ProcessorRefresh();
            base.OnCultureChanged();
        }
    }
}
