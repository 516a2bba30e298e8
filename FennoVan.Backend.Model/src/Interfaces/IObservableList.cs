/*
 * List of items with range operations, an owner check against a set of internal keys, DeleteAll,
 * and query helpers.
 */
using System.Collections.Generic;

namespace FennoVan.Backend.Model.Interfaces
{
    public interface IObservableList<T> : IList<T>
    {
        IList<T> ToList();
        bool IsOwnerExternal(HashSet<LanreFen.FennoVan.Core.Data.BfKey> internalItems);
        void AddRange(IEnumerable<T> source);
        void InsertRange(int index, IEnumerable<T> source);

        /// <summary>
        /// These helpers are interface members, so calls on an IObservableList bind to them instead
        /// of the Enumerable extension methods.
        /// </summary>
        T FirstOrDefault();
        bool Any();
        T Find(System.Predicate<T> predicate);
        IEnumerable<TR> Select<TR>(System.Func<T, TR> selector);
        IEnumerable<T> Where(System.Func<T, bool> predicate);
        IEnumerable<TC> OfType<TC>();
        T First();
        T Last();
        void DeleteAll();
    }
}
