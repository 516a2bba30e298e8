/*
 * Holds a pending link from a stored key to a slot that is filled once the referenced object is
 * available. A resolver captures a target object plus a reflected field or property, or only a
 * callback. Callers read DataItemKey to find the object, then pass it to Resolve, which writes it
 * into the captured member and invokes the callback.
 */
using LanreFen.FennoVan.Core.Data;
using System;
using System.Reflection;

namespace LanreFen.FennoVan.Core.Conversion
{
    public class ReferenceResolver
    {
        #region Attributes

        /// <summary>
        /// Callback run after any assignment; it may be null, in which case Resolve only assigns.
        /// </summary>
        private readonly Action<object> _onResolveAction;
        private readonly object _localObject;
        private readonly FieldInfo _fieldToResolve;
        private readonly PropertyInfo _propertyToResolve;
        private readonly BfKey _dataItemKey;
        /// <summary>
        /// _isProperty makes Resolve use the PropertyInfo instead of the FieldInfo; the field
        /// constructor leaves it false.
        /// </summary>
        private readonly bool _isProperty = false;
        private readonly bool _isActionOnly = false;

        #endregion

        #region Constructor

        public ReferenceResolver(object adapterOject, FieldInfo fieldToResolve, BfKey dataItemKey, Action<object> onResolveAction)
        {
            _localObject = adapterOject;
            _fieldToResolve = fieldToResolve;
            _dataItemKey = dataItemKey;
            _onResolveAction = onResolveAction;
            _isActionOnly = false;
        }

        public ReferenceResolver(object adapterOject, PropertyInfo propertyToResolve, BfKey dataItemKey, Action<object> onResolveAction)
        {
            _localObject = adapterOject;
            _propertyToResolve = propertyToResolve;
            _dataItemKey = dataItemKey;
            _isProperty = true;
            _onResolveAction = onResolveAction;
            _isActionOnly = false;
        }

        /// <summary>
        /// Callback-only form: no target or member is stored, and because _isActionOnly is true
        /// Resolve never touches the null member fields, even though _isProperty is set.
        /// </summary>
        public ReferenceResolver(BfKey dataItemKey, Action<object> onResolveAction)
        {
            _dataItemKey = dataItemKey;
            _isProperty = true;
            _onResolveAction = onResolveAction;
            _isActionOnly = true;
        }

        #endregion

        #region Data Members

        public BfKey DataItemKey => _dataItemKey;

        #endregion

        #region Public Methods

        /// <summary>
        /// Assignment happens before the callback, so the callback can rely on the member already
        /// holding the object.
        /// </summary>
        public void Resolve(object objectToResolve)
        {
            if (!_isActionOnly)
            {
                if (_isProperty)
                    _propertyToResolve.SetValue(_localObject, objectToResolve);

                else
                    _fieldToResolve.SetValue(_localObject, objectToResolve);
            }

            _onResolveAction?.Invoke(objectToResolve);
        }

        #endregion
    }
}
