/*
 * Extension helpers for the UI layer, built on reflection and LINQ. Three Synchronize overloads
 * reorder a live list in place to follow a target's distinct items: they remove extras first, then
 * move or insert item by item. The expando helpers build a GarsaliaExpandoObject snapshot of an
 * object's readable properties. The synced variant keeps that snapshot and its source in step
 * through two PropertyChanged subscriptions, whose disposables go into a caller-owned dictionary
 * keyed by proxy. Other members copy matching members, compare or reorder collections, read typed
 * serialization entries and queue command refreshes on the dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Logging;
using Prism.Commands;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces.Commands.Base;
using UI.Settings;

namespace UI.BusinessLogic
{
    public static class ClrExtensions
    {
        /// <summary>
        /// Shared by MakeCopyEx and GetValue to record failures that they turn into a default
        /// return value.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ClrExtensions");

        /// <summary>
        /// Is the value NaN or Infinity
        /// </summary>
        public static bool IsNaNOrInfinity(this double value) => double.IsNaN(value) || double.IsInfinity(value);

        /// <summary>
        /// Tree node pairing a value with its child nodes; both are settable only from inside the
        /// class.
        /// </summary>
        public class Node<T> {
          public T Value { get; private set; }
          public IList<Node<T>> Children { get; private set; }

          public Node(T value, IEnumerable<Node<T>> children)
          {
            Value = value;
            // The children are copied into a new list, so later changes to the passed sequence
            // don't reach this node. A null sequence makes the List constructor throw.
            Children = new List<Node<T>>(children);
          }
        }

        /// <summary>
        /// Makes current follow the distinct items of target in target order. Example: current
        /// [A,B,C], target [C,A]. B is removed to give [A,C]. At i=0, C is found at 1 and moved to
        /// 0, giving [C,A]. At i=1, A is already at 1. Removal runs before the lock is taken; only
        /// the reordering and inserting hold it. Items repeated within current are not collapsed.
        /// </summary>
        public static void Synchronize<T>(this SafeObservableCollection<T> current, IList<T> target)
        {
            // Distinct and Except use default object equality, so value-equal items count as the
            // same entry.
            var targetList = target.Cast<object>().Distinct().ToList();
            current.Cast<object>().Except(targetList).ToList().ForEach(item => current.Remove((T)item));

            lock (current.GetLockObject())
            {
                // Iterates the de-duplicated list, so a duplicate in target occupies only its
                // first index.
                for (int i = 0; i < targetList.Count; i++)
                {
                    var item = (T)targetList[i];

                    // If this current doesn't contain this item, insert it
                    var currentIndex = current.IndexOf(item);
                    // IndexOf scans the whole collection. An item already present is moved to
                    // index i; a new item is inserted there, pushing later entries right.
                    if (currentIndex > -1)
                    {
                        // Reorder it to it's proper place
                        current.Move(currentIndex, i);
                    }
                    else
                    {
                        current.Insert(i, item);
                    }
                }
            }
        }

        /// <summary>
        /// Same result as the SafeObservableCollection overload, but items are placed by RemoveAt
        /// plus Insert instead of Move, and no lock is taken here. Example: current [A,B,C], target
        /// [C,B]. A is removed to give [B,C]. At i=0, C is found at 1, removed and inserted at 0,
        /// giving [C,B]. At i=1, B is already in place and nothing changes.
        /// </summary>
        public static void Synchronize<TType>(this GarsaliaThreadSafeList<TType> current, IList<TType> target)
        {
            var targetList = target.Distinct().ToList();
            current.Except(targetList).ToList().ForEach(c => current.Remove(c));


            for (var i = 0; i < targetList.Count; i++)
            {
                var item = targetList[i];

                // If this current doesn't contain this item, insert it
                var currentIndex = -1;
                // The search starts at i because slots 0..i-1 already hold the earlier target
                // items.
                for (var r = i; r < current.Count; r++)
                {
                    var row = current[r];
                    // A null row never matches. A null target item therefore gets inserted at i
                    // rather than reused.
                    if (row != null && row.Equals(item))
                    {
                        currentIndex = r;
                        break;
                    }
                }

                // Found a matching item that isn't already in the right spot
                if (i != currentIndex)
                {
                    // Reorder it to it's proper place
                    if (currentIndex != -1)
                    {
                        current.RemoveAt(currentIndex);
                    }

                    current.Insert(i, item);
                }
            }
        }

        /// <summary>
        /// Untyped IList version of the same remove-then-place algorithm.
        /// </summary>
        public static void Synchronize(this IList current, IList target)
        {
            var targetList = target.Cast<object>().Distinct().ToList();
            // Each element of current that no target element equals is removed through
            // IList.Remove.
            current.Cast<object>().Except(targetList).ToList().ForEach(current.Remove);

            for (int i = 0; i < targetList.Count; i++)
            {
                object item = targetList[i];

                // If this current doesn't contain this item, insert it
                int currentIndex = -1;
                for (int r = i; r < current.Count; r++)
                {
                    // Compares with object.Equals, so boxed value types and value-equal copies
                    // match the existing entry.
                    if (Equals(current[r], item))
                    {
                        currentIndex = r;
                        break;
                    }
                }

                // A match at a later index is taken out and reinserted at i. With no match, the
                // item is just inserted.
                if (i != currentIndex)
                {
                    // Reorder it to it's proper place
                    if (currentIndex != -1)
                    {
                        current.RemoveAt(currentIndex);
                    }

                    current.Insert(i, item);
                }
            }
        }

        /// <summary>
        /// Make a copy using the designated copy constructor
        /// </summary>
        public static TType MakeCopyEx<TType>(this TType instance, params object[] args) where TType : class
        {
            if (instance == null)
            {
                return default(TType);
            }

            // The source instance goes first, followed by any extra args, so a copy constructor
            // receives the original as its first parameter.
            var arguments = new List<object>(args);
            arguments.Insert(0, instance);
            var type = instance.GetType();
            // Only public constructors are searched, and the first one carrying
            // CopyConstructorAttribute is used.
            var ctor = type.GetConstructors().FirstOrDefault(c => c.GetCustomAttribute<UI.BusinessLogic.Mapping.CopyConstructorAttribute>() != null);
            if (ctor != null)
            {
                try
                {
                    // The object is allocated without running any constructor. The marked
                    // constructor is then invoked on that existing instance. If any step throws,
                    // the error is logged and null is returned.
                    var copy = FormatterServices.GetUninitializedObject(type);
                    ctor.Invoke(copy, arguments.ToArray());
                    return (copy as TType);
                }
                catch (Exception e)
                {
                    logger.Error("Unable to make a copy with the designated ctor", e);
                    return default(TType);
                }
            }
            // Without a marked constructor, Activator picks a public constructor that accepts
            // (instance, args...). Its exceptions are not caught here.
            return Activator.CreateInstance(instance.GetType(), arguments.ToArray()) as TType;
        }

        /// <summary>
        /// Scans every entry for an exact name match. It returns true with the value once the cast
        /// succeeds. It returns false with default when the key is absent, or when the key is found
        /// but the cast fails, which is logged.
        /// </summary>
        public static bool GetValue<TType>(this SerializationInfo info, string key, out TType value)
        {
            value = default(TType);
            var targetType = typeof(TType);
            foreach (var entry in info)
            {
                if (entry.Name == key)
                {
                    try
                    {
                        // An unboxing cast needs the exact stored type: an int stored under the
                        // key fails when TType is long.
                        value = (TType)entry.Value;
                        return true;
                    }
                    catch (Exception e)
                    {
                        logger.Error("Unable to deserialize for key " + key +
                            " - key found but serialized type " + (entry.ObjectType?.Name ?? "badObjectType") +
                            " is not castable to " + targetType.Name + ".", e);
                        return false;
                    }
                }
                
            }
            return false;
        }

        public static void RaiseCanExecuteChangedOnUi(this DelegateCommand cmd)
        {
            // The refresh is queued on the UI dispatcher. It is skipped when IoC.Current or the
            // dispatcher is null.
            IoC.Current?.Container
                .GetInstance<IDispatcher>()?
                // ReSharper disable once ReplaceWithSingleCallToOrDefault
                .BeginInvoke(() => cmd.RaiseCanExecuteChanged());
        }
        public static void RaiseCanExecuteChangedOnUi<TArg>(this AsyncDelegateCommand<TArg> cmd)
        {
            // Same as the DelegateCommand overload. A null command is tolerated inside the queued
            // action.
            IoC.Current?.Container
                .GetInstance<IDispatcher>()?
                // ReSharper disable once ReplaceWithSingleCallToOrDefault
                .BeginInvoke(() => cmd?.RaiseCanExecuteChanged());
        }

        public static void RaiseCanExecuteChangedOnUi<TArg>(this IAsyncCommand<TArg> cmd)
        {
            // Same dispatch for the interface form of the async command.
            IoC.Current
               ?.Container
                .GetInstance<IDispatcher>()?
                .BeginInvoke(() => cmd?.RaiseCanExecuteChanged());
        }

        /// <summary>
        /// Builds a proxy snapshot, then links both ways. Changes raised by the proxy are written
        /// to the instance; changes raised by the instance refresh the proxy. Both subscriptions
        /// are stored under tokens[result], and disposing them ends the sync.
        /// </summary>
        public static void CreateSyncedExpandoProxy<TType>(this TType instance, out GarsaliaExpandoObject result, ref Dictionary<GarsaliaExpandoObject, List<IDisposable>> tokens) where TType : class, INotifyPropertyChanged
        {
            result = null;
            instance.CreateUnsyncedExpandoProxy(out result, ref tokens);
            IDictionary<string, object> proxy = result;
            IDisposable disp = result.ObservePropertyChanged().Subscribe(args =>
            {
                // First throws InvalidOperationException when the changed name matches no property
                // of instance.
                var prop = instance.GetProperties().First(p => p.Name == args.EventArgs.PropertyName);
                // Read-only properties and nested proxy objects are not written back, so the
                // instance never receives an expando in place of its own object.
                if (prop.CanWrite && !(proxy[prop.Name] is GarsaliaExpandoObject))
                {
                    prop.SetValue(instance, proxy[prop.Name]);
                }
            });
            // The list is created with the first subscription; the second is appended to it below.
            tokens.Add(result, new List<IDisposable>() { disp });

            // A ref parameter can't be used inside a lambda, so the dictionary reference is
            // captured through this local.
            var localTokens = tokens;
            IDisposable disp2 = instance.ObservePropertyChanged().Subscribe(args =>
            {
                var prop = instance.GetProperties().First(p => p.Name == args.EventArgs.PropertyName);

                // Only names already present in the proxy are refreshed. Properties left out at
                // creation, such as unreadable ones or those marked IgnoreOnCompare, stay out.
                if (prop.CanRead && proxy.ContainsKey(prop.Name))
                {
                    var propValue = prop.GetValue(instance);
                    // Value types, strings and any IEnumerable are stored as the property's
                    // current value; collections are not proxied.
                    if (prop.PropertyType.IsValueType || prop.PropertyType == typeof(string))
                    {
                        proxy[prop.Name] = propValue;
                    }
                    else if (typeof(IEnumerable).IsAssignableFrom(prop.PropertyType))
                    {
                        proxy[prop.Name] = propValue;
                    }
                    else if (propValue is INotifyPropertyChanged)
                    {
                        // A nested notifying object gets a fresh synced proxy. The subscriptions
                        // of the proxy it replaces are disposed and dropped from the tokens, so
                        // that proxy stops syncing.
                        CreateSyncedExpandoProxy((propValue as INotifyPropertyChanged), out var value, ref localTokens);
                        var expando = proxy[prop.Name] as GarsaliaExpandoObject;
                        if (expando != null && localTokens.ContainsKey(expando))
                        {
                            localTokens[expando].ForEach(d => d.Dispose());
                            localTokens[expando].Clear();
                            localTokens.Remove(expando);
                        }
                        proxy[prop.Name] = value;
                    }
                    else
                    {
                        // Other reference values get a one-time snapshot. A null value leaves the
                        // entry null, after disposing any old proxy's subscriptions.
                        GarsaliaExpandoObject innerExpandoObject = null;
                        propValue?.CreateUnsyncedExpandoProxy(out innerExpandoObject, ref localTokens);
                        var expando = proxy[prop.Name] as GarsaliaExpandoObject;
                        if (expando != null && localTokens.ContainsKey(expando))
                        {
                            localTokens[expando].ForEach(d => d.Dispose());
                            localTokens[expando].Clear();
                            localTokens.Remove(expando);
                        }
                        proxy[prop.Name] = innerExpandoObject;
                    }
                }
            });
            tokens[result].Add(disp2);
        }

        /// <summary>
        /// Snapshots every readable property not marked IgnoreOnCompare into a new expando. This
        /// level is not subscribed, but nested notifying objects get synced proxies, and their
        /// subscriptions are added to tokens.
        /// </summary>
        public static void CreateUnsyncedExpandoProxy<TType>(this TType instance, out GarsaliaExpandoObject result, ref Dictionary<GarsaliaExpandoObject, List<IDisposable>> tokens) where TType : class
        {
            result = new GarsaliaExpandoObject();
            IDictionary<string, object> proxy = result;
            var props = instance.GetProperties().Where(p => p.CanRead && p.GetCustomAttribute<GARSALIA.Core.IgnoreOnCompareAttribute>() == null);
            foreach (var prop in props)
            {
                // Values are read once, at creation; later changes are not seen through this
                // proxy.
                var propValue = prop.GetValue(instance);
                if (prop.PropertyType.IsValueType || prop.PropertyType == typeof(string))
                {
                    proxy[prop.Name] = propValue;
                    continue;
                }
                else if (typeof(IEnumerable).IsAssignableFrom(prop.PropertyType))
                {
                    proxy[prop.Name] = propValue;
                    continue;
                }
                else if (propValue is INotifyPropertyChanged)
                {
                    (propValue as INotifyPropertyChanged).CreateSyncedExpandoProxy(out var value, ref tokens);
                    proxy[prop.Name] = value;
                    continue;
                }
                else
                {
                    // A null reference value is stored as null without recursion.
                    GarsaliaExpandoObject value = null;
                    propValue?.CreateUnsyncedExpandoProxy(out value, ref tokens);
                    proxy[prop.Name] = value;
                    continue;
                }
            }
        }

        /// <summary>
        /// Copies values from other onto original for each read/write property with the same name
        /// and type. Public fields are included when onlyProperties is false. It returns how many
        /// members were set. Example: original has Name:string and Size:int, other has Name:string
        /// and Size:double. Only Name is copied and 1 is returned.
        /// </summary>
        public static int Overwrite<TOriginal, TOther>(this TOriginal original, TOther other, bool onlyProperties = true)
            where TOriginal: class
            where TOther: class
        {
            int count = 0;
            // With class constraints, == compares references, so passing the same object copies
            // nothing.
            if (original == other)
            {
                return 0;
            }

            if (other == null || original == null)
            {
                return 0;
            }

            // Sorting by name makes the setters run in alphabetical order, which matters when
            // setters have side effects.
            var propsA = original.GetProperties().Where(p => p.CanWrite && p.CanRead).OrderBy(p => p.Name).ToList();
            var propsB = other.GetProperties().Where(p => p.CanWrite && p.CanRead).OrderBy(p => p.Name).ToList();
            foreach (var property in propsA)
            {
                var match = propsB.FirstOrDefault(o => o.Name == property.Name);
                if (match != null && match.PropertyType == property.PropertyType)
                {
                    var value = match.GetValue(other);
                    property.SetValue(original, value);
                    count++;
                }
            }

            if (!onlyProperties)
            {
                // Only public fields are matched, again by exact name and type.
                var fieldsA = original.GetFields().Where(f => f.IsPublic).OrderBy(f => f.Name).ToList();
                var fieldsB = other.GetFields().Where(f => f.IsPublic).OrderBy(f => f.Name).ToList();
                foreach (var field in fieldsA)
                {
                    var match = fieldsB.FirstOrDefault(o => o.Name == field.Name);
                    if (match != null && match.FieldType == field.FieldType)
                    {
                        var value = match.GetValue(other);
                        field.SetValue(original, value);
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// True only for a non-null sequence with at least one element. Any may pull the first item
        /// of a lazy sequence.
        /// </summary>
        public static bool IsValidAndNotNull<T>(this IEnumerable<T> list)
            where T: class
        {
            // ReSharper disable once PossibleMultipleEnumeration
            if (list == null)
            {
                return false;
            }
            // ReSharper disable once PossibleMultipleEnumeration
            if (!list.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///  if all items have the same value, return that value. otherwise, return no value.
        /// </summary>
        public static TType Define<TType, TBuildingType>(this IEnumerable<TBuildingType> objects, Func<TBuildingType, TType> valueExtractor, bool avoidNull = false)
        {
            // Returns the value the extractor gives for every element, or default when any element
            // differs. Example: results 3, 3, 4 give 0. An agreed value equal to default can't be
            // told apart from disagreement.
            if (objects == null || valueExtractor == null)
            {
                return default(TType);
            }
            // A sequence that is not already an IList is materialized once, so the extractor sees
            // a stable list.
            var typedList = objects as IList<TBuildingType> ?? objects.ToList();

            // For nullable double, int, ulong or bool elements with no nulls, the method recurses
            // over the plain values. For double this reaches the tolerance branch below.
            if (avoidNull)
            {
                if (typeof(TBuildingType) == typeof(double?) && typedList.All(o => o != null))
                {
                    return (TType)(object)typedList.OfType<double>().Define(
                        b => (double)(object)valueExtractor((TBuildingType)(object)b));
                }
                else if (typeof(TBuildingType) == typeof(int?) && typedList.All(o => o != null))
                {
                    return (TType)(object)typedList.OfType<int>().Define(
                        b => (int)(object)valueExtractor((TBuildingType)(object)b));
                }
                else if (typeof(TBuildingType) == typeof(ulong?) && typedList.All(o => o != null))
                {
                    return (TType)(object)typedList.OfType<ulong>().Define(
                        b => (ulong)(object)valueExtractor((TBuildingType)(object)b));
                }
                else if (typeof(TBuildingType) == typeof(bool?) && typedList.All(o => o != null))
                {
                    return (TType)(object)typedList.OfType<bool>().Define(
                        b => (bool)(object)valueExtractor((TBuildingType)(object)b));
                }
            }

            // An empty list has no value to agree on, so the extractor is not run.
            if (typedList.Count == 0)
            {
                return default(TType);
            }
            // On a non-empty list, FirstOrDefault is simply the first element.
            var first = valueExtractor.Invoke(typedList.FirstOrDefault());
            foreach (TBuildingType buildingType in typedList.Skip(1))
            {
                // doubles need an extra step
                if (typeof(TType) == typeof(double) && typeof(TBuildingType) == typeof(double))
                {
                    if (((double)(object)first).IsEqualWithinTolerance(
                        (double)(object)valueExtractor(buildingType), 1e-14))
                    {
                        continue;
                    }
                    return default(TType);
                }
                // nullable double
                if (typeof(TType) == typeof(double?) && typeof(TBuildingType) == typeof(double?))
                {
                    // Nullable doubles use the nullable overload of the same 1e-14 tolerance
                    // check.
                    if (((double?)(object)first).IsEqualWithinTolerance(
                        (double?)(object)valueExtractor(buildingType),
                        1e-14))
                    {
                        continue;
                    }
                    return default(TType);
                }
                // All other types use the type's default equality.
                if (!EqualityComparer<TType>.Default.Equals(first, valueExtractor.Invoke(buildingType)))
                {
                    return default(TType);
                }
            }
            return first;
        }

        public static void ForEach<TType>(this IEnumerable<TType> list, Action<TType> action)
        {
            // A null list or action is a no-op rather than an error.
            if (list == null ||
                action == null)
            {
                return;
            }
            foreach (var item in list)
            {
                action(item);
            }
        }

        /// <summary>The item that takes the place of current once it is removed: the next one, else the previous one.</summary>
        public static T GetNextElementInListIfCurrentRemoved<T>(this IList<T> list, T current)
        {
            // Example: in [A,B,C], B gives C and C gives B. A lone item, or one not in the list,
            // gives default.
            var index = list.IndexOf(current);
            if (index < 0) return default(T);
            if (index + 1 < list.Count) return list[index + 1];
            return index > 0 ? list[index - 1] : default(T);
        }

        /// <summary>True when both hold the same items in the same order.</summary>
        public static bool AreValuesEqual<T>(this IEnumerable<T> list, IEnumerable<T> other) => other != null && list.SequenceEqual(other);

        /// <summary>Adds or replaces each pair of the source in the dictionary.</summary>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> toAdd)
        {
            if (dictionary == null || toAdd == null) return;
            // The indexer replaces existing keys, so a later pair with a repeated key wins.
            foreach (var pair in toAdd) dictionary[pair.Key] = pair.Value;
        }

        public static void AddRange<TType>(this IList<TType> list, IEnumerable<TType> toAdd)
        {
            // Null list or source is ignored; items are appended in source order.
            if (list == null ||
                toAdd == null)
            {
                return;
            }
            foreach (var item in toAdd)
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Compares to another collection.
        /// </summary>
        public static bool ShareSameElements<T>(this IEnumerable<T> instance, IEnumerable<T> other)
        {
            // Either side null gives false.
            if (other == null ||
                instance == null)
            {
                return false;
            }

            // Except works as a set difference, so order and duplicates are ignored: [A,A,B] and
            // [B,A] share the same elements.
            var remaining = instance.Except(other).ToList();
            var extra = other.Except(instance).ToList();

            return remaining.Count == 0 && extra.Count == 0;
        }

        public static List<T> FindMismatchedElements<T>(this IEnumerable<T> instance, IEnumerable<T> other)
            where T: class
        {
            // Result holds instance items missing from other, then other items missing from
            // instance. Example: [A,B] against [B,C] gives [A,C]. Both sides are listed once so
            // each is enumerated only once.
            var result = new List<T>();
            if (other == null ||
                instance == null)
            {
                return result;
            }
            
            var list = instance.ToList();
            var otherList = other.ToList();

            result.AddRange(FindMissingElements(list, otherList));
            result.AddRange(FindMissingElements(otherList, list));

            return result;
        }

        /// <summary>
        /// Returns elements in the instance collection missing in the other collection.
        /// </summary>
        public static List<T> FindMissingElements<T>(this IEnumerable<T> instance, IEnumerable<T> other, Func<T, T, bool> equalsCheck = null)
            where T : class
        {
            // Null on either side gives an empty list. Duplicates in instance stay in the result,
            // once per occurrence.
            var result = new List<T>();
            if (other == null ||
                instance == null)
            {
                return result;
            }

            var list = instance.ToList();
            var otherList = other.ToList();

            if (equalsCheck != null)
            {
                // equalsCheck receives (element of other, element of instance), in that order.
                result.AddRange(list.Where(element => !otherList.Any(e => equalsCheck(e, element))));
            }
            else
            {
                // Contains uses the default equality of T.
                result.AddRange(list.Where(element => !otherList.Contains(element)));
            }

            return result;
        }

        /// <summary>
        /// Returns a reordered version of collectionA in the order of collectionB. This allows safe observables to move items around in a collection
        /// as needed while respecting PropertyWindow's already existing order for groups of collections.
        /// </summary>
        public static List<TTypeA> ReorderCollectionAToMatchOrderCollectionB<TTypeA, TTypeB>(
         this List<TTypeA> collectionA, IList<TTypeB> collectionB, Func<TTypeA, TTypeB> isElementMatch)
         where TTypeA : class
         where TTypeB : class
        {
            // Builds the result by walking collectionB and picking, for each item, the first
            // element of A whose mapped value is that same reference. Example: A [a1,a2] mapping
            // to [b1,b2], with B [b2,b1], gives [a2,a1]. It throws when the sizes differ or a B
            // item has no match.
            var a = collectionA.ToList();
            var b = collectionB.ToList();
            if (a.Count != b.Count)
            {
                throw new InvalidOperationException("Collections are not of the same size.");
            }

            var result = new List<TTypeA>();
            for (int i = 0; i < b.Count; i++)
            {
                var item = b[i];
                var match = a.FirstOrDefault(aItem => isElementMatch(aItem) == item);
                if (match == null)
                {
                    throw new InvalidOperationException("No matching element in collectionB.");
                }

                result.Add(match);
            }
            return result;
        }

        /// <summary>
        /// This is specifically for the SafeObservable type, and functions similarly to the Synchronize method.
        /// </summary>
        public static void ReorderSafeObservableUsingMoveMethod<TType>(this SafeObservableCollection<TType> collection, List<TType> orderedList,
            Func<TType, TType, bool> equalsCheck = null)
                    where TType : class
        {
            // The collection and orderedList must have the same size, and the collection is
            // expected to hold the ordered items.
            if (collection.Count != orderedList.Count)
            {
                throw new InvalidOperationException();
            }

            lock (collection.GetLockObject())
            {
                // Each pass moves the first equal item to destinationIndex. After pass i, slots
                // 0..i follow orderedList.
                for (int destinationIndex = 0; destinationIndex < orderedList.Count; destinationIndex++)
                {
                    var orderedItem = orderedList[destinationIndex];
                    var itemToMove = collection.FirstOrDefault(c => AreEqual(c, orderedItem));
                    int sourceIndex = collection.IndexOf(itemToMove);
                    collection.Move(sourceIndex, destinationIndex);
                }
            }

            // Uses equalsCheck when given; otherwise it uses the default equality of TType.
            bool AreEqual(TType item1, TType item2)
            {
                if (equalsCheck == null)
                {
                    return EqualityComparer<TType>.Default.Equals(item1, item2);
                }
                return equalsCheck(item1, item2);
            }
        }

        /// <summary>
        /// Clamps the provided value to fit in the min-max range
        /// </summary>
        public static T Clamp<T>(this T val, T min, T max)
            where T : IComparable<T>
        {
            // Example: 5.Clamp(0, 3) gives 3 and -1.Clamp(0, 3) gives 0. The min check runs first,
            // so it wins when min exceeds max.
            if (val.CompareTo(min) < 0)
            {
                return min;
            }

            return val.CompareTo(max) > 0
                ? max
                : val;
        }
    }
}
