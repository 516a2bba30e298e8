/*
 * Marker attribute for constructors; it carries no data, only its presence counts.
 */
using System;

namespace UI.BusinessLogic.Mapping
{
	[AttributeUsage( AttributeTargets.Constructor )]
	public class CopyConstructorAttribute : Attribute
	{
	}
}
