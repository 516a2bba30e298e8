/*
 * Exports a view under IUxDeveloperView with a fixed title, built from window parameters passed to
 * ViewBoss.
 */
using System.Composition;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Dialogs.WarningViews;
using UI.Interfaces.UI;

namespace UI.Navigation.ViewModels
{
	[Export(typeof(IUxDeveloperView))]
	public class UxDeveloperViewModel : ViewBoss, IUxDeveloperView
	{
		public override string Title => "UX Showroom";

		public UxDeveloperViewModel() : base(new WindowParameters(null, false, null, true, true))
		{
		}
	}
}
