/*
 * Ribbon commands for reports. The first adds a screenshot to the tree. The other two get or
 * create the default page template or title page and then open it in the drawing editor.
 */
using System.Composition;
using System.Windows.Input;
using Prism.Commands;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Reports;

namespace UI.Navigation.ViewModels.Ribbon
{
  [Export, Shared]
  public class ReportingRibbonViewModel : ViewModelBase
  {
    public ICommand AddScreenShotToTreeCommand => new DelegateCommand(() =>
    {
      // Run is started but not awaited, so the command returns before the screenshot is added.
      new AddScreenShotCommand(Facade).Run();
    });

    public ICommand AddDefaultPageTemplateCommand => new DelegateCommand(async () =>
    {
      // The editor is opened only after Run completes, because ResultDrawingToy is read from the
      // finished command.
      var cmd = new GetOrAddDefaultDrawingCommand(Facade, DrawingType.PageTemplate);
      await cmd.Run();
      Injector.GetInstance<IDrawingManager>().ShowEditor(cmd.ResultDrawingToy);
    });

    public ICommand AddDefaultTitlePageCommand => new DelegateCommand(async () =>
    {
      var cmd = new GetOrAddDefaultDrawingCommand(Facade, DrawingType.TitlePage);
      await cmd.Run();
      Injector.GetInstance<IDrawingManager>().ShowEditor(cmd.ResultDrawingToy);
    });
  }
}
