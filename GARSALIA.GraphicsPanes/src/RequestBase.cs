using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
	/// <summary>
	/// Base for every queued pane request; ProcessRequest runs the work when the queue reaches it.
	/// </summary>
	internal abstract class RequestBase
	{
		#region Public abstract methods

		public abstract void ProcessRequest();

		#endregion


		#region Public properties 

		public GraphicsPane Pane { get; private set; } = null;
		/// <summary>
		/// Subclasses set this to true when the scene must be redrawn after processing.
		/// </summary>
		public bool RequiresSceneUpdate { get; protected set; } = false;

		#endregion 


		#region Constructors and setup/disposal

		public RequestBase(GraphicsPane p) {
			this.Pane = p;
		}

		#endregion


		#region Public virtual methods

		public override string ToString() {
			return this.GetType().Name;
		}

		// Lets the pane consumers of graphics pane events filter events for specific objects
		public virtual bool DoesRequestPassObjectFilter() {
			return true;
		}

		// This allows sub-classes of RequestBase to specify their own queue
		public virtual void Enqueue(GarsaliaQueue q)
		{
			q?.Enqueue(this);
		}

		#endregion


		#region Protected methods

		/// <summary>
		/// Gathers the tracked graphics entities for each object; a null object list gives an empty
		/// list.
		/// </summary>
		protected List<IGraphicsEntity> GetGraphicsForObjects(IEnumerable<Object> obs, GetGraphicsForObjectsReason reason = GetGraphicsForObjectsReason.None)
		{
			var ogEntsList = new List<IGraphicsEntity>();

			if (obs != null) {
				foreach (var il in obs) {
					// Get the graphics entity
					if (reason == GetGraphicsForObjectsReason.Autoscale) {
						// Autoscale needs to use "borrowed" graphics entities
						var gtl = this.Pane.TranslatorSet.GetTranslatorForObject(il);
						if(gtl != null) {
							var ges = this.Pane.GetTrackedGraphicsEntitiesForObject(il);
							ogEntsList.AddRange( gtl.GetEntitiesForAutoscale(il, ges) );
						}
					} // (end if autoscale lookup)
					else {
						// This path calls GetAllEntities on the tracked set directly, skipping
						// objects the pane has no tracked graphics for.
						var tges = this.Pane.GetTrackedGraphicsEntitiesForObject(il);
						if (tges != null) {
							ogEntsList.AddRange( tges.GetAllEntities().ToList() );
						}
					} // (end else normal lookup)
				} // (end foreach ob id)
			} // (end if obs != null)

			return ogEntsList;
		}

		#endregion
	}
}
