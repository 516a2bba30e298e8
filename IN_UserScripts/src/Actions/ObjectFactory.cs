using IN_UserScripts.Data.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Behaviors;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Creates the data object(s) to match a given view model object.
    /// </summary>
    public static class ObjectFactory
    {
        /// <summary>
        /// View Model/Data lookup.
        /// </summary>
        private static readonly Dictionary<Type, Type> _dataObjectsLookup;

        /// <summary>
        /// Maps each view model type to the non-abstract wrapper class in this assembly whose
        /// generic base takes it as first type argument. For example, a class deriving from
        /// IN_DataTyped&lt;X&gt; maps X to that class.
        /// </summary>
        static ObjectFactory()
        {
            Type generic = typeof(IN_DataTyped<>);
            // Behavior wrappers derive from this generic definition; its first argument is the
            // behavior view model type.
            Type behGeneric = typeof(IN_BehaviorTyped<,>);

            var types = from type in Assembly.GetAssembly(typeof(IN_Data)).GetTypes()
                        where !type.IsAbstract
                        select new { type, subType = IsSubclassOfRawGeneric(generic, type) } into a
                        let behSubType = IsSubclassOfRawGeneric(behGeneric, a.type)
                        where a.subType != null || behSubType != null
                        let arg = (a.subType ?? behSubType).GenericTypeArguments.FirstOrDefault()
                        where arg != null
                        select new { type = a.type, arg };

            _dataObjectsLookup = new Dictionary<Type, Type>();
            foreach (var t in types)
            {
                // When several wrappers claim the same view model type, the first found by
                // GetTypes wins and the rest are ignored.
                if (!_dataObjectsLookup.ContainsKey(t.arg))
                    _dataObjectsLookup.Add(t.arg, t.type);
            }
        }

        /// <summary>
        /// Returns the base generic type for generic type, and derived comparison types.
        /// </summary>
        static Type IsSubclassOfRawGeneric(Type generic, Type toCheck)
        {
            // Walks up the base chain and returns the first closed type built from the given
            // definition, or null. A closed definition never matches, because
            // GetGenericTypeDefinition returns an open type.
            while (toCheck != null)
            {
                if (toCheck.IsGenericType && toCheck.GetGenericTypeDefinition() == generic)
                    return toCheck;
                toCheck = toCheck.BaseType;
            }
            return null;
        }

        /// <summary>
        /// Creates the script data object to wrap the IToyViewModel object.
        /// </summary>
        public static IN_Data Wrap(IToyViewModel toWrap)
        {
            if (toWrap != null)
            {
                // The lookup uses the exact runtime type; a subclass of a mapped view model falls
                // back to a plain IN_Data.
                if (_dataObjectsLookup.TryGetValue(toWrap.GetType(), out var type))
                    return Activator.CreateInstance(type, toWrap) as IN_Data;
                else
                    return new IN_Data(toWrap);
            }
            return null;
        }

        /// <summary>
        /// Creates the script data object to wrap the location object.
        /// </summary>
        public static IN_DataLocation Wrap(ICubbyViewModel toWrap)
        {
            if (toWrap != null)
                return new IN_DataLocation(toWrap);
            return null;
        }

        /// <summary>
        /// Implicitly creates the script data location object to wrap the location object.
        /// </summary>
        public static IN_DataLocation Wrap(CubbyViewModel toWrap)
        {
            if (toWrap != null)
                return new IN_DataLocation(toWrap);
            return null;
        }

        /// <summary>
        /// Creates the script data object to wrap the behavior object.
        /// </summary>
        public static IN_ConstructionBehavior<TConstructionBehaviorSettingsVm> Wrap<TConstructionBehaviorSettingsVm>(IConstructionBehaviorViewModelBase<TConstructionBehaviorSettingsVm> toWrap)
            where TConstructionBehaviorSettingsVm: IConstructionBehaviorSettingsViewModel
        {
            if (toWrap != null)
            {
                // A wrapper typed for other settings (e.g. IN_LineBehavior asked for as the general
                // settings type) does not fit, so the generic wrapper is used then.
                if (_dataObjectsLookup.TryGetValue(toWrap.GetType(), out var type) &&
                    Activator.CreateInstance(type, toWrap) is IN_ConstructionBehavior<TConstructionBehaviorSettingsVm> typed)
                    return typed;
                else
                    return new IN_ConstructionBehavior<TConstructionBehaviorSettingsVm>(toWrap, Activator.CreateInstance(toWrap.ConstructionBehavior.GetType()) as GARSALIA.Data.Metrology.ConstructionBehavior);
            }
            return null;
        }
    }
}
