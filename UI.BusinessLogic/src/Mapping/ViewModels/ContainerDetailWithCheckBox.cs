/*
 * Container settings with a check box whose value comes from a required callback; the container
 * starts collapsed and is always shown unless told otherwise.
 */
using System;
using UI.BusinessLogic.DisplayProperties;

namespace UI.BusinessLogic.Mapping
{
    public class ContainerDetailWithCheckBox : ContainerDetail
    {
		private readonly Func<BoolValue> _isChecked;
        private string _onCheckedDescription;


		public ContainerDetailWithCheckBox( Func<BoolValue> isChecked,  string preferredStyle, bool alwaysShow = true )
        {
	        _isChecked = isChecked ?? throw new ArgumentNullException( nameof(isChecked) );
            IsExpanded = false;
			PreferedStyle = preferredStyle;
            AlwaysShow = alwaysShow;
        }

        public string OnCheckedDescription
        {
            // With no description set, the current check value's label is used, read fresh each
            // time; a null check value gives null.
            get => _onCheckedDescription ?? _isChecked()?.Label;
	        set => _onCheckedDescription = value;
        }

        public BoolValue IsChecked => _isChecked();
	}
}
