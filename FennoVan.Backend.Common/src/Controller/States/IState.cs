using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Common.Controller.States
{
  /// <summary>
  /// Defines the basic state interface.
  /// </summary>
  public interface IState
  {
    /// <summary>
    /// Gets the identifier of the machine.
    /// </summary>
    BfKey Id { get; }

    /// <summary>
    /// Gets the unique identifier of this state.
    /// </summary>
    int StateId { get; }

    /// <summary>
    /// Gets the absolute pose of the machine.
    /// </summary>
    Transform AbsoluteTransform { get; }

    /// <summary>
    /// Is called with the Awake event of the entity.
    /// </summary>
    void Awake();
  }
}
