/*
 * Displays three projected angles from an NFreeVector data source as three separate texts. None of
 * the texts has a setter, so this type only shows the angles. Each axis has its own focus flag and
 * its own differing-values flag: X uses the inherited RepresentsDifferentValues, while Y and Z use
 * the flags declared here. OnRefresh converts the source through the building's converter, and the
 * display value setter notifies all three texts.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.DisplayProperties
{
	public class ProjectedAnglesValue : DataValue<NFreeVector>
	{
		private readonly IFacade _facade;
		private DisplayProjectedAngles _displayValue;
		private bool _representsDifferentValues2;
		private bool _representsDifferentValues3;
		private bool _hasFocusX;
		private bool _hasFocusY;
		private bool _hasFocusZ;

		public ProjectedAnglesValue(IFacade facade, Func<string> label, DisplayPropertyTooltip tooltip) : base(label, tooltip)
		{
			_facade = facade;
		}

		/// <summary>
		/// Writes up to 13 decimals and drops trailing zeros, so 3.0 is written as 3; a null gives
		/// NullText.
		/// </summary>
		protected static string RawValueString(double? rawValue)
		{
			return rawValue?.ToString("0.#############") ?? DisplayTypeBase.NullText;
		}

		/// <summary>
		/// Read from the facade's building on each use rather than stored.
		/// </summary>
		private DisplayConverter Converter => _facade.Building.Converter;

		public DisplayProjectedAngles DisplayValue
		{
			get => _displayValue;
			// One display value feeds all three texts, so a change notifies each of them.
			set
			{
				_displayValue = value;
				RaisePropertyChanged(nameof(BindableTextX));
				RaisePropertyChanged(nameof(BindableTextY));
				RaisePropertyChanged(nameof(BindableTextZ));
			}
		}

		public bool RepresentsDifferentValues2
		{
			get => _representsDifferentValues2;
			set
			{
				_representsDifferentValues2 = value;
				RaisePropertyChanged(nameof(RepresentsDifferentValues2));
				// The watermark depends on this flag, so it is notified together with it.
				RaisePropertyChanged(nameof(WatermarkText2));
			}
		}

		/// <summary>
		/// Multiple-values watermark while Y differs, otherwise the null text.
		/// </summary>
		public virtual string WatermarkText2
		{
			get
			{
				if (RepresentsDifferentValues2)
				{
					return DisplayProperty.MultipleWatermark;
				}
				return DisplayTypeBase.NullText;
			}
		}

		public bool RepresentsDifferentValues3
		{
			get => _representsDifferentValues3;
			set
			{
				_representsDifferentValues3 = value;
				RaisePropertyChanged(nameof(RepresentsDifferentValues3));
				RaisePropertyChanged(nameof(WatermarkText3));
			}
		}

		public virtual string WatermarkText3
		{
			get
			{
				if (RepresentsDifferentValues3)
				{
					return DisplayProperty.MultipleWatermark;
				}
				return DisplayTypeBase.NullText;
			}
		}

		public bool HasFocusX
		{
			get => _hasFocusX;
			set
			{
				// An unchanged focus returns early with no notification; a real change reformats
				// only the X text.
				if (value == _hasFocusX)
				{
					return;
				}
				_hasFocusX = value;
				RaisePropertyChanged(nameof(BindableTextX));
			}
		}

		public bool HasFocusY
		{
			get => _hasFocusY;
			set
			{
				if (value == _hasFocusY)
				{
					return;
				}
				_hasFocusY = value;
				RaisePropertyChanged(nameof(BindableTextY));
			}
		}

		public bool HasFocusZ
		{
			get => _hasFocusZ;
			set
			{
				if (value == _hasFocusZ)
				{
					return;
				}
				_hasFocusZ = value;
				RaisePropertyChanged(nameof(BindableTextZ));
			}
		}

		public string BindableTextX
		{
			get
			{
				// A differing axis shows the multiple-values text whatever the focus; a focused
				// axis shows the raw number, an unfocused one the formatted angle.
				if (RepresentsDifferentValues)
				{
					return Strings.Multiple_Values;
				}
				if (HasFocusX)
				{
					return RawValueString(DisplayValue?.Value?.rX);
				}
				return DisplayValue?.DisplayValueRx;
			}
		}

		public string BindableTextY
		{
			get
			{
				if (RepresentsDifferentValues2)
				{
					return Strings.Multiple_Values;
				}
				if (HasFocusY)
				{
					return RawValueString(DisplayValue?.Value?.rY);
				}
				return DisplayValue?.DisplayValueRy;
			}
		}

		public string BindableTextZ
		{
			get
			{
				if (RepresentsDifferentValues3)
				{
					return Strings.Multiple_Values;
				}
				if (HasFocusZ)
				{
					return RawValueString(DisplayValue?.Value?.rZ);
				}
				return DisplayValue?.DisplayValueRz;
			}
		}

		protected override void OnRefresh()
		{
			DisplayValue = Converter.ToDisplayProjectedAngles(DataSource());
			base.OnRefresh();
		}

		public override void OnCultureChanged()
		{
			base.OnCultureChanged();
			// The formatted angle texts depend on culture, so all three are read again.
			RaisePropertyChanged("BindableTextX");
			RaisePropertyChanged("BindableTextY");
			RaisePropertyChanged("BindableTextZ");
		}
	}
}
