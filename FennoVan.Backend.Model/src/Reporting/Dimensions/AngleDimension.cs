/*
 * Models an angle dimension for reports: two feature references plus an angle value and a leader
 * line length, kept in step with the core data AngleDimension. The data constructor copies the
 * numbers, Convert writes the numbers and reference ids back, and OnPropertyChanged applies
 * incoming changes to the fields and references without going through the public setters.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Features;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Reporting.Dimensions;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Reporting.Dimensions
{
	[TypeMapping(typeof(FennoVan.Core.Data.Reporting.Dimensions.AngleDimension))]
	public class AngleDimension : Dimension
	{
		private double _angle;
		private double _leaderLineLength;
		private readonly DependencyProperty _reference1;
		private readonly DependencyProperty _reference2;

		internal AngleDimension(IModelManager modelManager)
			: base(modelManager)
		{
			// The names "Reference1" and "Reference2" are the same strings the public properties
			// and the cases in OnPropertyChanged use, and both constructors create the pair in the
			// same way.
			_reference1 = new DependencyProperty(this, "Reference1", true);
			_reference2 = new DependencyProperty(this, "Reference2", true);
		}

		internal AngleDimension(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
			_reference1 = new DependencyProperty(this, "Reference1", true);
			_reference2 = new DependencyProperty(this, "Reference2", true);

			var dimension = item as FennoVan.Core.Data.Reporting.Dimensions.AngleDimension;
			// Any item that is not a core AngleDimension returns here, so angle and leader length
			// keep the zero default of double fields.
			if (dimension == null) return;

			_leaderLineLength = dimension.LeaderLineLength;
			_angle = dimension.Angle;
		}

        public override string DefaultName => "Angle Dimension";

        #region properties

        public double Angle
		{
			get { return _angle; }
			set { Set(ref _angle, value); }
		}

		public double LeaderLineLength
		{
			get { return _leaderLineLength; }
			set { Set(ref _leaderLineLength, value); }
		}

		public Feature Reference1
		{
			get { return _reference1.Get<Feature>(); }
			set { _reference1.SetAndNotify(value); }
		}

		public Feature Reference2
		{
			get { return _reference2.Get<Feature>(); }
			set { _reference2.SetAndNotify(value); }
		}

		#endregion properties

		internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
		{
			var dimension = item as FennoVan.Core.Data.Reporting.Dimensions.AngleDimension;
			if (dimension != null)
			{
				dimension.Angle = Angle;
				dimension.LeaderLineLength = LeaderLineLength;
				// The null-conditional operator turns a missing reference into a null id.
				dimension.Reference1 = Reference1?.Id;
				dimension.Reference2 = Reference2?.Id;
			}
			base.Convert(converter, item);
		}

		public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
		{
			switch (propertyName)
			{
				case "Reference1":
					Feature feature1;
					// newValue arrives as a key; `as` yields null for any other type, and when
					// TryResolve returns false the stored reference stays as it was.
					if(ModelManager.TryResolve(newValue as BfKey, out feature1))
						_reference1.Set(feature1);
					break;
				case "Reference2":
					Feature feature2;
					if (ModelManager.TryResolve(newValue as BfKey, out feature2))
						_reference2.Set(feature2);
					break;
				case "Angle":
					// Assigning the field directly skips Set, unlike the public setter; the
					// unboxing cast throws if newValue is not a boxed double.
					_angle = (double)newValue;
					break;
				case "LeaderLineLength":
					_leaderLineLength = (double)newValue;
					break;
			}
			base.OnPropertyChanged(propertyName, oldValue, newValue);
		}
	}
}
