/*
 * Counts the CAD, instrument, cloud and mesh toys in a facade and exposes "exists" flags for the
 * first three. A property-changed notification fires only when a count crosses between zero and
 * one. The CAD crossing also publishes CadToyExistenceInFacadeChangedEvent through the facade's
 * event aggregator. Each increment is expected to be matched by a decrement.
 */
using Prism.Events;
using System.ComponentModel;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade
{
  public class CadToyExistenceInFacadeChangedEvent : PubSubEvent<object>
  {
    public CadToyExistenceInFacadeChangedEvent() { }
  }

  public class FacadeContentInfo : GarsaliaLightVmBase, IFacadeContentInfo, INotifyPropertyChanged
  {
    private readonly Facade _facade;
    private uint _instrumentCount;
    private uint _cloudCount;

    public FacadeContentInfo(Facade facade)
    {
      _facade = facade;
    }

    public void IncrementCadCount()
    {
      CadToyCount++;
      // Only the step from 0 to 1 changes CadExistsInFacade; going from 1 to 2 raises nothing.
      if (CadToyCount == 1)
      {
        RaisePropertyChanged(nameof(CadExistsInFacade));
        _facade?.EventAggregator.GetEvent<CadToyExistenceInFacadeChangedEvent>().Publish(null);
      }
    }

    public void DecrementCadCount()
    {
      // Only the step from 1 to 0 clears CadExistsInFacade and publishes the event.
      CadToyCount--;
      if (CadToyCount == 0)
      {
        RaisePropertyChanged(nameof(CadExistsInFacade));
        _facade?.EventAggregator.GetEvent<CadToyExistenceInFacadeChangedEvent>().Publish(null);
      }
    }

    public bool CadExistsInFacade => CadToyCount != 0;
    public uint CadToyCount { get; private set; }

    public bool InstrumentsExistInFacade => _instrumentCount != 0;

    public void IncrementInstrumentCount()
    {
      _instrumentCount++;
      if (_instrumentCount == 1)
      {
        RaisePropertyChanged(nameof(InstrumentsExistInFacade));
      }
    }

    public void DecrementInstrumentCount()
    {
      _instrumentCount--;
      if (_instrumentCount == 0)
      {
        RaisePropertyChanged(nameof(InstrumentsExistInFacade));
      }
    }

    public bool CloudsExistInFacade => _cloudCount != 0;
    
    public void IncrementCloudCount()
    {
      _cloudCount++;
      if (_cloudCount == 1)
      {
        RaisePropertyChanged(nameof(CloudsExistInFacade));
      }
    }

    public void DecrementCloudCount()
    {
      _cloudCount--;
      if (_cloudCount == 0)
      {
        RaisePropertyChanged(nameof(CloudsExistInFacade));
      }
    }

    /// <summary>
    /// Meshes have no exists flag, so these only adjust MeshToyCount and raise no notification.
    /// </summary>
    public void IncrementMeshCount() { MeshToyCount++; }
    public void DecrementMeshCount() { MeshToyCount--; }
    public uint MeshToyCount { get; private set; }
  }
}
