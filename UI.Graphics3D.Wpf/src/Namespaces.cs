// Namespaces the view files import for types this build finds elsewhere.
namespace UI.BusinessLogic.Event { }
namespace UI.BusinessLogic.ViewModels.Managers { }
namespace UI.BusinessLogic.Settings { }
namespace UI.Interfaces.Measures { }
namespace UI.Settings.Managers { }
namespace UI.Settings.Settings { }
