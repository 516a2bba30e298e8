/*
 * Defines a displayable model object that is also an IDependency, with an identifier, observable
 * primitives, local and absolute transforms, appearance flags and a settable physical parent.
 */
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Interfaces
{
	public interface IVisualModel: IDependency
	{
		BfKey Id { get; }
		ObservableCollection Primitives { get; }

		Transform Transform { get; set; }
		Transform AbsoluteTransform { get; set; }

		Material Material { get; set; }
		VisibilityStyle VisibilityStyle { get; set; }
		Color Color { get; set; }
		bool IsVisible { get; set; }
		bool IsTransparent { get; set; }

		bool ShowCoordinatesFrame { get; set; }

		IVisualModel PhysicalParent { get; set; }

		bool CanDrag { get; }
		/// <summary>
		/// The class constraint makes T a reference type, so an implementation can return null when
		/// nothing matches.
		/// </summary>
		T FindPhysicalParent<T>() where T : class;
	}

    /// <summary>
    /// Members have no explicit values, so they are numbered from zero in declaration order and
    /// inserting one shifts every later number.
    /// </summary>
    public enum SystemCadNames
    {
 		Alrinor_AT960_Base,
	    Alrinor_AT960_Body,
		Alrinor_AT960_Head,
	    Alrinor_TFrame,
		Alrinor_TMac_I,
		Alrinor_TScan_5,
	    Alrinor_TProbe,
		PrimeScan_450,
	    PrimeScan_650,
	    Reflector_RRR_15,
	    Reflector_RRR_05,
	    Reflector_SCE,
	    Reflector_TBR_05
    }
}
