/*
 * Exposes the GDT evaluation method kept in the building's settings bucket. It reads and writes
 * through the facade on every access and holds no copy of its own; RestoreDefaults sets the method
 * to Crossing.
 */
using GARSALIA.GDT;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade
{
  public class GDTProfile : GarsaliaLightVmBase, IGDTProfile
  {
    private readonly IFacade _facade;

    public GDTProfile(IFacade facade)
    {
      _facade = facade;
    }

    public GDTEvaluationMethods GDTEvaluationMethod 
    { 
      get => _facade.Building.SettingsBucket.GDTEvaluationMethod;
      set => _facade.Building.SettingsBucket.GDTEvaluationMethod = value;
    }

    public void RestoreDefaults()
    {
      GDTEvaluationMethod = GDTEvaluationMethods.Crossing;
    }
  }
}
