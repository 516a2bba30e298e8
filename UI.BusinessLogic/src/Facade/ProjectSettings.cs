/*
 * Bundles a project's units profile and GDT profile; only the units profile is serialized, under
 * the "Units" key. After deserialization the facade stays unset until Restore is called.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Facade
{
  [Serializable]
  public class ProjectSettings : GarsaliaLightVmBase, IProjectSettings, ISerializable
  {
    private IFacade _facade;
    private readonly FacadeUnitsProfile _unitsProfile;
    private GDTProfile _gdtProfile;

    protected ProjectSettings(SerializationInfo info, StreamingContext context)
    {
      info.GetValue("Units", out _unitsProfile);
    }

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Units", _unitsProfile);
    }

    protected override void OnDispose()
    {
      _unitsProfile?.Dispose();
      _gdtProfile?.Dispose();
      base.OnDispose();
    }

    public void Restore(IFacade facade)
    {
      _facade = facade;
    }


    public ProjectSettings(IFacade facade)
    {
      _facade = facade;
      _unitsProfile = new FacadeUnitsProfile();
    }

    public IFacadeUnitsProfile UnitsProfile => _unitsProfile;
    /// <summary>
    /// Created lazily and keeps the facade it was built with. On a deserialized instance, Restore
    /// must therefore run before the first access.
    /// </summary>
    public IGDTProfile GDTProfile => _gdtProfile ?? (_gdtProfile = new GDTProfile(_facade));
  }
}
