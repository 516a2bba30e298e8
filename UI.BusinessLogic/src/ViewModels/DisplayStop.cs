/*
 * Wraps one colorizer stop for display. Its value is shown through a read-only length wrapper over
 * Stop.Val, and its above and below colors are converted through the injected color service on
 * each read.
 */
using GARSALIA.Core;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;
using UI.BusinessLogic.DisplayProperties;
using UI.Injection;

namespace UI.BusinessLogic.ViewModels
{
  public class DisplayStop : RefreshableVmBase
  {
    private readonly IFacade _facade;

    public ColorizerStop Stop { get; }

    public DisplayStop(IFacade facade, ColorizerStop stop)
    {
      _facade = facade;
      Stop = stop;
    }

    private LengthValue _value;

    public LengthValue Value
    {
      get
      {
        // Created on first use; being read-only, it has no change callback.
        if (_value == null)
          _value = new LengthValue(() => _facade, () => Strings.Value, isReadOnly: true)
                   {
                     DataSource = () => Stop.Val
                   };

        return _value;
      }
    }

    /// <summary>
    /// Both values delegate to the wrapper, which reads Stop.Val through its DataSource.
    /// </summary>
    public double RawDisplayValue => Value.RawDisplayValue;
    public double BuildingValue => Value.BuildingValue;

    public object AboveColor => IoC.GetInstance<IColorService>().FromDrawingColor(Stop.AboveColor);
    public object BelowColor => IoC.GetInstance<IColorService>().FromDrawingColor(Stop.BelowColor);
  }
}
