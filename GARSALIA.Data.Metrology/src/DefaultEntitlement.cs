/*
 * Entitlement that never blocks cloud operations: its only property always returns false.
 */
namespace GARSALIA.Data.Metrology
{
	public class DefaultEntitlement : IEntitlement
	{
		public bool IsBlockingCloudOperations => false;
	}
}
