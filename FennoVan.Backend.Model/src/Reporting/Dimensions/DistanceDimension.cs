/*
 * Models a distance dimension between two features, holding a distance value and a leader line
 * length alongside the core data DistanceDimension it maps to. Values enter through the data
 * constructor or through OnPropertyChanged, which writes fields and resolved references directly.
 * Convert copies them back and stores features as ids. The structure mirrors the angle dimension,
 * with Distance in place of Angle.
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
	[TypeMapping(typeof(FennoVan.Core.Data.Reporting.Dimensions.DistanceDimension))]
	public class DistanceDimension : Dimension
	{
		private double _distance;
		private double _leaderLineLength;
		private readonly DependencyProperty _reference1;
		private readonly DependencyProperty _reference2;

		internal DistanceDimension(IModelManager modelManager)
			: base(modelManager)
		{
			// The public properties and OnPropertyChanged switch on these same name strings, so
			// renaming one means renaming all of them.
			_reference1 = new DependencyProperty(this, "Reference1", true);
			_reference2 = new DependencyProperty(this, "Reference2", true);
		}

		internal DistanceDimension(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
			: base(modelManager, converter, item, keepDataId)
		{
			_reference1 = new DependencyProperty(this, "Reference1", true);
			_reference2 = new DependencyProperty(this, "Reference2", true);

			var dimension = item as FennoVan.Core.Data.Reporting.Dimensions.DistanceDimension;
			// Non-matching items return early, so distance and leader length keep their zero
			// defaults.
			if (dimension == null) return;

			_leaderLineLength = dimension.LeaderLineLength;
			_distance = dimension.Distance;
		}

        public override string DefaultName => "Distance Dimension";

        #region properties

        public double Distance
		{
			get { return _distance; }
			set { Set(ref _distance, value); }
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
			var dimension = item as FennoVan.Core.Data.Reporting.Dimensions.DistanceDimension;
			if (dimension != null)
			{
				dimension.Distance = Distance;
				dimension.LeaderLineLength = LeaderLineLength;
				// Features are stored by id; a null Reference1 or Reference2 becomes a null id.
				dimension.Reference1 = Reference1?.Id;
				dimension.Reference2 = Reference2?.Id;
			}
			// base.Convert runs whatever the item type is, so the shared dimension data is written
			// even when the cast above yields null.
			base.Convert(converter, item);
		}

		public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
		{
			switch (propertyName)
			{
				case "Reference1":
					Feature feature1;
					// Resolution happens on every Reference1 change; a value that is not a key, or
					// a key that TryResolve cannot resolve, leaves the current reference in place.
					if (ModelManager.TryResolve(newValue as BfKey, out feature1))
						_reference1.Set(feature1);
					break;
				case "Reference2":
					Feature feature2;
					if (ModelManager.TryResolve(newValue as BfKey, out feature2))
						_reference2.Set(feature2);
					break;
				case "Distance":
					// The field is written directly, so Set is not called again; unboxing throws
					// unless newValue is a boxed double.
					_distance = (double)newValue;
					break;
				case "LeaderLineLength":
					_leaderLineLength = (double)newValue;
					break;
			}
			base.OnPropertyChanged(propertyName, oldValue, newValue);
		}
	}
}
