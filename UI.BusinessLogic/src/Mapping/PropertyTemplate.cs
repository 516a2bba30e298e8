namespace UI.BusinessLogic.Mapping
{
	/// <summary>
	/// Names of the property-panel templates that [Property]/[Composite] attributes ask for by
	/// constant; each value is the template's key.
	/// </summary>
	public static class PropertyTemplate
	{
		public const string BoolEntryLabelLeft = nameof(BoolEntryLabelLeft);
		public const string CloudVisibilityTemplate = nameof(CloudVisibilityTemplate);
		public const string ColorizerTemplate = nameof(ColorizerTemplate);
		public const string FrameInputButtonTemplate = nameof(FrameInputButtonTemplate);
		public const string FrameInputListTemplate = nameof(FrameInputListTemplate);
		public const string SelectableValueLabelLeft = nameof(SelectableValueLabelLeft);
		public const string TextEntryLabelLeft = nameof(TextEntryLabelLeft);
		public const string TextReadOnlyLabelLeft = nameof(TextReadOnlyLabelLeft);
		public const string ToyColorTemplate = nameof(ToyColorTemplate);
		public const string ToyCoordinateTemplate = nameof(ToyCoordinateTemplate);
		public const string ToyLengthValueSlider = nameof(ToyLengthValueSlider);
		public const string ToyProjectedAnglesTemplate = nameof(ToyProjectedAnglesTemplate);
		public const string ToyTransformTemplate = nameof(ToyTransformTemplate);
		public const string WrappedPhysicalToyInputsDataTemplateWithoutXYZ = nameof(WrappedPhysicalToyInputsDataTemplateWithoutXYZ);
	}

	/// <summary>Shared values of the mapping attributes.</summary>
	public static class MappingConstants
	{
		/// <summary>The order a member gets when it names none (the attributes' default).</summary>
		public const int DefaultPriority = 1000;
	}
}
