/*
 * Snapshot of a machine's joint values, with an optional tool key that stays null when no tool is
 * given.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Debugging
{
	public struct RobotDebugState
	{
		public RobotDebugState(BfKey machine, JointSet jointValues, BfKey tool = null)
		{
			MachineId = machine;
			ToolId = tool;
			JointValues = jointValues;
		}


		public BfKey MachineId { get; }

		public BfKey ToolId { get; }

		public JointSet JointValues { get; } 
	}
}
