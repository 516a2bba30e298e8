/*
 * Extends an error item wrapper with a lazily built collection of child wrappers, one for each
 * entry in the wrapped item's ErrorList. Each child gets its position as its index and the
 * parent's tolerance predicate. It also gets a delete factory that targets the first holder of
 * each toy found from its source entity. Its removal callback drops it from this wrapper's Errors
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Components
{
    public class ErrorItemWithItemsWrapper : ErrorItemWrapper
    {
        #region Private Fields

        /// <summary>
        /// Stays null until Errors is first read, then holds the single cached collection.
        /// </summary>
        private CollectionValue<ErrorItemWrapper> _errors;
        #endregion

        #region Properties

        public AlignmentNetwork Alignment { get; }
        public ErrorItemWithItems ErrorItem { get; }

        #endregion

        #region Con(De)structors
        public ErrorItemWithItemsWrapper(IFacade facade, AlignmentNetwork alignment, ErrorItemWithItems errorItem, double index, Func<double, bool> isOutsideTolerance, Func<ErrorItemWrapper, DeleteCommand> getDeleteForItem, Action<ErrorItemWrapper> removeItem) : base(facade, errorItem, index, isOutsideTolerance, getDeleteForItem, removeItem)
        {
            Alignment = alignment;
            ErrorItem = errorItem;
        }
        #endregion




        #region RefreshableProperties

        [Refreshable]
        public CollectionValue<ErrorItemWrapper> Errors
        {
            get
            {
                if (_errors == null)
                {
                    // Each call to listSource builds brand-new wrappers. For example, an ErrorList
                    // with three entries yields wrappers with indexes 0, 1 and 2.
                    Func<List<ErrorItemWrapper>> listSource = () =>
                    {
                        List<ErrorItemWrapper> newErrors = new List<ErrorItemWrapper>();

                        // A null ErrorItem gives an empty list instead of throwing.
                        if (ErrorItem == null) return newErrors;

                        var errorItemErrors = ErrorItem.ErrorList.ToList();

                        if (errorItemErrors == null || errorItemErrors.Count == 0) return newErrors;

                        // The loop index becomes the child's index, so children are numbered from
                        // zero in ErrorList order.
                        for (int i = 0; i < errorItemErrors.Count; i++)
                        {
                            newErrors.Add(new ErrorItemWrapper(_facade, errorItemErrors[i], i, _isOutsideTolerance,
                                wrapper =>
                                {
                                    // Toys are looked up through the static AlignmentNetwork
                                    // method using the child's source entity, not through this
                                    // wrapper's Alignment property.
                                    var toys = AlignmentNetwork.GetToysFromSourceEntity(wrapper.ErrorItem.SourceEntity);

                                    return new DeleteCommand(_facade, toys.Select(t => t.GetFirstHolderOfMe()), DeletionMode.Default);
                                },
                                wrapper =>
                                {
                                    // Removal goes through the Errors property, so it acts on the
                                    // cached collection's Items and not on a freshly built list.
                                    Errors.Items.Remove(wrapper);
                                }));
                        }
                        return newErrors;
                    };

                    // ReSharper disable once PossibleNullReferenceException
                    _errors = new CollectionValue<ErrorItemWrapper>(listSource, () => listSource().FirstOrDefault(), false, Strings.Errors);
                }
                return _errors;
            }
        }

        #endregion
    }
}
