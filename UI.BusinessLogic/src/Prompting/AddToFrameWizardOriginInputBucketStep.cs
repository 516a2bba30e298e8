/*
 * Prompts for the frame origin and copies the chosen toy into the frame construction's origin
 * bucket, reusing the base class for the filtering, the prompt flags and the copy. Only physical
 * toys that can be reduced to a point qualify.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
	public class AddToFrameWizardOriginInputBucketStep
		: AddToFrameWizardStep
	{
		public AddToFrameWizardOriginInputBucketStep( Func<Construction> frameConstructionFunc )
			: base( frameConstructionFunc, () => BuildingExtensionMethods.GetOriginBucket( frameConstructionFunc.Invoke() ), () => Strings.SelectOriginFeaturePrompt )
		{
		}

		protected override IPromptStep OnMakeCopy() => new AddToFrameWizardOriginInputBucketStep( _frameConstructionFunc );

		protected override bool IsSelectable( Toy candidateToy )
		{
			if ( !base.IsSelectable( candidateToy ) ) return false;

			if ( candidateToy is Construction construction ) candidateToy = construction.Behavior.MakeToy();

			if ( !( candidateToy is PhysicalToy physicalToy ) ) return false;

			// The candidate must implement IPointReducible, and angular dimensions are rejected
			// even when they do.
			if ( !( physicalToy is IPointReducible ) || physicalToy is AngularDimensionToy ) return false;

			return true;
		}

		protected override async Task<IEnumerable<IPromptStep>> OnSelected( List<object> selectedObjects, SelectionSource selectionSource )
		{
			InputBucket bucket = _bucket();
			// Only the first selected object is added to the origin bucket.
			var selection = selectedObjects[ 0 ];
			await AddToBucket( selectionSource, bucket, selection );
			return null;
		}
	}
}
