/*
 * Carries one criterion nominal change with its override set, old and new values, and refresh
 * target.
 */
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.Interfaces;

public class SetCriteriaNominalPayload
{
	public NominalOverrideSet Set { get; set; }
	public CriteriaDouble Criteria { get; set; }
	/// <summary>
	/// Reads Criteria.Tag, so Criteria must be set before Type is read.
	/// </summary>
	public Criteria.Type Type => Criteria.Tag;

	public IRefreshable ToRefresh { get; set; }
	public double? Previous { get; set; }
	public double? NewValue { get; set; }
}
