/*
 * Callout information for a surface feature whose target is the construction's nominal, returned
 * only when it exists and is valid, otherwise null.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.Models.CalloutInformation
{
	public class SurfaceFeatureCalloutInformation : ConstructionCalloutInformation
	{
		public SurfaceFeatureCalloutInformation( Construction theToy ) : base( theToy )
		{
		}

		public override Toy TargetToy
		{
			get
			{
				var nom = Toy.GetNominal();
				return nom != null && nom.Valid ? nom : null;
			}
		}
	}
}
