namespace UI.Interfaces.Commands.Base
{
	/// <summary>
	/// Flag a command exposes to say whether sweeps are blocked while it runs.
	/// </summary>
	public interface IBlockSweeps
	{
		/// <summary>
		/// Gets a value indicating whether [block sweeps].
		/// </summary>
		/// <value>
		///   <c>true</c> if [block sweeps]; otherwise, <c>false</c>.
		/// </value>
		bool BlockSweeps { get; set; }
	}
}
