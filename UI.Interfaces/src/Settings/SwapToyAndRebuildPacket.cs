/*
 * Pairs the old and new toy view models involved in a swap.
 */
using UI.Interfaces.Data;

namespace UI.Interfaces.Settings;
public class SwapToyAndRebuildPacket
{
	public IToyViewModel OldViewModel { get; set; }
	public IToyViewModel NewViewModel { get; set; }
}
