/*
 * Behaviour view model for UnknownBehavior; it adds nothing and only passes both constructors
 * through to the geometry construction base.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.ViewModels.Behaviors
{
    [Serializable]
    public class UnknownBehaviorViewModel : GeometryConstructionBehaviorViewModel<UnknownBehavior>
    {
        /// <summary>
        /// The deserialization constructor hands the stored data straight to the base.
        /// </summary>
        public UnknownBehaviorViewModel ( SerializationInfo info,
                                          StreamingContext context) : base(info, context)
        {

        }

        public UnknownBehaviorViewModel (UnknownBehavior behavior, IFacade facade, Construction toy) : 
            base(behavior, facade, toy)
        {
        }
    }
}
