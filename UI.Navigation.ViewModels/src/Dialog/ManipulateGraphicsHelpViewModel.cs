/*
 * Help dialog about manipulating the view, sized to its content and showing a localized title.
 */
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;

namespace UI.Navigation.ViewModels.Dialog
{
  public class ManipulateGraphicsHelpViewModel : ViewBoss
  {
    public override string Title { get { return Strings.How_To_Manipulate_The_View; } }

    public ManipulateGraphicsHelpViewModel()
      : base(new WindowParameters { SizeToContent = true })
    { }
  }
}
