/*
 * Base view model for drawing annotations. It holds the facade and annotation toy that subclasses
 * use, exposes an edit-mode flag with a change hook, and offers virtual Set, Restore and
 * serialization members that subclasses chain. The serialization constructor keeps neither field,
 * so RestoreContext must supply the toy and facade before any member that uses them runs.
 */
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels
{
   /// <summary>
   /// Contains the base common contructs, properites, and methods for all annotation types
   /// </summary>
	[System.Serializable]
   public class AnnotationBaseViewModel : RefreshableVmBase, ISerializable
	{
      #region Member Variables

      protected IFacade _facade;
      protected DrawingAnnotation _annotationToy;

		private bool _inEditMode;

      #endregion

      #region Member Properties

      /// <summary>
      /// Walks from the annotation toy to its enclosing drawing and fetches that drawing's view
      /// model, so both fields must already be set.
      /// </summary>
      protected DrawingToyViewModel DrawingToyViewModel => _annotationToy.FindDrawingAncestor().GetViewModel<DrawingToyViewModel>(_facade);

      #endregion

      #region Ctor

      protected AnnotationBaseViewModel(SerializationInfo info, StreamingContext context)
      {
      }

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
		}

		public AnnotationBaseViewModel(IFacade facade, DrawingAnnotation annotationToy)
      {
         _facade = facade; // used to create editor model
         _annotationToy = annotationToy;
      }

      public virtual void RestoreContext(DrawingAnnotation toy, IFacade facade)
      {
         _facade = facade;
         _annotationToy = toy;
      }

      public virtual void Restore()
      {
      }
      #endregion

		public bool InEditMode
		{
			get
			{
				return _inEditMode;
			}
			set
			{
				// Assigning the current value returns early, so neither the change event nor
				// OnEditModeChanged fires.
				if (_inEditMode == value)
				{
					return;
				}

				_inEditMode = value;
				RaisePropertyChanged("InEditMode");
				OnEditModeChanged();
			}
		}

      public virtual bool CanEdit => false;

		public virtual void OnEditModeChanged()
		{
		}
      public virtual void Set(AnnotationBaseViewModel source)
      {
      }

   }
}
