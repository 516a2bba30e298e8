/*
 * Prompts for the object that defines the frame's Z axis and copies the chosen toy into the frame
 * construction's primary bucket. The shared base class handles the filtering, the prompt flags and
 * the copy, and this subclass only narrows selection to physical toys.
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
	public class AddToFrameWizardObjectInputBucketStep
		: AddToFrameWizardStep
	{
		public AddToFrameWizardObjectInputBucketStep( Func<Construction> frameConstructionFunc )
			: base( frameConstructionFunc, () => BuildingExtensionMethods.GetPrimaryBucket( frameConstructionFunc.Invoke() ), () => Strings.SelectObjectDefiningZAxis )
		{
		}

		protected override IPromptStep OnMakeCopy() => new AddToFrameWizardObjectInputBucketStep( _frameConstructionFunc );

		protected override bool IsSelectable( Toy candidateToy )
		{
			if ( !base.IsSelectable( candidateToy ) ) return false;

			// A construction is judged by the toy its behavior makes, so a construction whose
			// behavior produces a physical toy passes the next check.
			if ( candidateToy is Construction construction ) candidateToy = construction.Behavior.MakeToy();

			if ( !( candidateToy is PhysicalToy ) ) return false;

			return true;
		}

		protected override async Task<IEnumerable<IPromptStep>> OnSelected( List<object> selectedObjects, SelectionSource selectionSource )
		{
			InputBucket bucket = _bucket();
			var selection = selectedObjects[ 0 ];
			await AddToBucket( selectionSource, bucket, selection );
			return null;
		}
	}
}
