/*
 * Holds an arbitrary data object for a scene; no other behavior.
 */
namespace UI.BusinessLogic.Models
{
	public class SceneObject
	{
		public object Data { get; set; }
	}
}
