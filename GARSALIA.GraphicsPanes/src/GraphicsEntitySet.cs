/*
 * Holds the graphics entities and helper objects the pane tracks for an object, in six independent
 * slots that are each created lazily: entity lists keyed by integer, one unkeyed list, entities
 * keyed by integer, one unkeyed entity, objects keyed by integer and one unkeyed object. Get
 * methods return null for an empty slot, GetOrAdd and GetOrCreate methods fill a slot on first
 * use, and Set methods replace its content. GetAllEntities flattens the four entity slots and
 * leaves the object slots out.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
	public class GraphicsEntitySet
	{
		#region Public methods

		/// <summary>
		/// Inner lists are emptied before being dropped, so a list handed out by GetOrAddEntityList
		/// or stored through SetEntityList is also emptied for any caller still holding it; the
		/// entities and objects themselves are untouched.
		/// </summary>
		public void Clear()
		{
			if(_entityLists != null) {
				foreach(var el in _entityLists.Values) {
					el?.Clear();
				}
				_entityLists?.Clear();
				_entityLists = null;
			}

			_entityList?.Clear();
			_entityList = null;
			_singleEntities?.Clear();
			_singleEntities = null;
			_singleEntity = null;
			_objects?.Clear();
			_objects = null;
			_singleObject = null;
		}

		// Returns true if the set contains any valid entities
		public bool Any()
		{
			// Objects count as well as entities, and a keyed entity or object entry holding null
			// still counts because only the dictionary Count is checked; a keyed list counts only
			// when it has items. Example: after SetEntity(5, null), Any() is true while
			// GetAllEntities yields nothing.
			if(_entityLists != null) {
				foreach(var el in _entityLists.Values) {
					if((el?.Count ?? 0) > 0) {
						return true;
					}
				}
			}

			if(_entityList?.Count > 0 || _singleEntities?.Count > 0 || _singleEntity != null || _objects?.Count > 0 || _singleObject != null) {
				return true;
			}
			return false;
		}

		public List<IGraphicsEntity> GetOrAddEntityList(Int32 id)
		{
			Boolean temp;
			return GetOrAddEntityList(id, out temp);
		}

		/// <summary>
		/// Example: after SetEntityList(3, null), GetOrAddEntityList(3, out added) stores and
		/// returns a new empty list with added true; a second call returns that same list with
		/// added false.
		/// </summary>
		public List<IGraphicsEntity> GetOrAddEntityList(Int32 id, out Boolean addedNewList)
		{
			addedNewList = false;
			if(_entityLists == null) {
				_entityLists = new Dictionary<Int32, List<IGraphicsEntity>>();
			}

			List<IGraphicsEntity> entList = null;
			if(_entityLists.TryGetValue(id, out entList) == false || entList == null) {
				entList = new List<IGraphicsEntity>();
				_entityLists[id] = entList;
				addedNewList = true;
			}

			return entList;
		}

		public List<IGraphicsEntity> GetEntityList(Int32 id)
		{
			if(_entityLists == null) {
				return null;
			}

			List<IGraphicsEntity> entList = null;
			if(_entityLists.TryGetValue(id, out entList) == false) {
				return null;
			}
			return entList;
		}

		public void SetEntityList(Int32 id, List<IGraphicsEntity> entList)
		{
			if(_entityLists == null) {
				_entityLists = new Dictionary<Int32, List<IGraphicsEntity>>();
			}

			_entityLists[id] = entList;
		}

		public List<IGraphicsEntity> GetOrAddEntityList()
		{
			Boolean temp;
			return GetOrAddEntityList(out temp);
		}

		public List<IGraphicsEntity> GetOrAddEntityList(out Boolean addedNewList)
		{
			addedNewList = false;
			if(_entityList == null) {
				_entityList = new List<IGraphicsEntity>();
				addedNewList = true;
			}

			return _entityList;
		}

		public List<IGraphicsEntity> GetEntityList()
		{
			return _entityList;
		}

		public void SetEntityList(List<IGraphicsEntity> entList)
		{
			_entityList = entList;
		}

		public IGraphicsEntity GetOrCreateEntity(Int32 id, Func<IGraphicsEntity> creatorFunc)
		{
			Boolean temp;
			return GetOrCreateEntity(id, creatorFunc, out temp);
		}

		public IGraphicsEntity GetOrCreateEntity(Int32 id, Func<IGraphicsEntity> creatorFunc, out Boolean createdNewEntity)
		{
			createdNewEntity = false;
			if(_singleEntities == null) {
				_singleEntities = new Dictionary<Int32, IGraphicsEntity>();
			}

			IGraphicsEntity ent = null;
			// A missing or null entry calls creatorFunc; if that also returns null, nothing is
			// stored, createdNewEntity stays false and the next call runs creatorFunc again.
			if(_singleEntities.TryGetValue(id, out ent) == false || ent == null) {
				ent = creatorFunc();
				if(ent != null) {
					_singleEntities[id] = ent;
					createdNewEntity = true;
				}
			}

			return ent;
		}

		public IGraphicsEntity GetEntity(Int32 id)
		{
			if(_singleEntities == null) {
				return null;
			}

			IGraphicsEntity ent = null;
			if(_singleEntities.TryGetValue(id, out ent) == false) {
				return null;
			}
			return ent;
		}

		public void SetEntity(Int32 id, IGraphicsEntity ent)
		{
			if(_singleEntities == null) {
				_singleEntities = new Dictionary<Int32, IGraphicsEntity>();
			}

			_singleEntities[id] = ent;
		}

		public IGraphicsEntity GetOrCreateEntity(Func<IGraphicsEntity> creatorFunc)
		{
			Boolean temp;
			return GetOrCreateEntity(creatorFunc, out temp);
		}

		public IGraphicsEntity GetOrCreateEntity(Func<IGraphicsEntity> creatorFunc, out Boolean createdNewEntity)
		{
			createdNewEntity = false;
			// Unlike the keyed overload, createdNewEntity becomes true even when creatorFunc
			// returns null, and the slot then stays empty so the next call invokes creatorFunc
			// again.
			if(_singleEntity == null) {
				_singleEntity = creatorFunc();
				createdNewEntity = true;
			}

			return _singleEntity;
		}

		public IGraphicsEntity GetEntity()
		{
			return _singleEntity;
		}

		public void SetEntity(IGraphicsEntity ent)
		{
			_singleEntity = ent;
		}

		/// <summary>
		/// A lazy iterator that skips nulls and yields in a fixed order: keyed lists, the unkeyed
		/// list, keyed entities, then the unkeyed entity. Fields are read as enumeration proceeds,
		/// so changing the set's lists or dictionaries mid-enumeration can make their enumerators
		/// throw InvalidOperationException.
		/// </summary>
		public IEnumerable<IGraphicsEntity> GetAllEntities()
		{
			// The lists
			if(_entityLists != null) {
				foreach(var el in _entityLists.Values) {
					if(el != null) {
						foreach(var ent in el) {
							if(ent != null) {
								yield return ent;
							}
						}
					}
				}
			}

			// The single list
			if(_entityList != null) {
				foreach(var ent in _entityList) {
					if(ent != null) {
						yield return ent;
					}
				}
			}

			// The int to entity dictionary
			if(_singleEntities != null) {
				foreach(var ent in _singleEntities.Values) {
					if(ent != null) {
						yield return ent;
					}
				}
			}

			// The single entity
			if(_singleEntity != null) {
				yield return _singleEntity;
			}
		}

		public T GetObject<T>(Int32 id) where T : class
		{
			// Even a read creates the objects dictionary, which GetOrCreateObject relies on. The
			// as cast makes the result null for an unknown id, a stored null or an object that is
			// not a T.
			if(_objects == null) {
				_objects = new Dictionary<Int32, Object>();
			}

			Object ob = null;
			if(_objects.TryGetValue(id, out ob) == false) {
				return null;
			}
			return ob as T;
		}

		public void SetObject(Int32 id, Object ob)
		{
			if(_objects == null) {
				_objects = new Dictionary<Int32, Object>();
			}
			_objects[id] = ob;
		}

		public T GetOrCreateObject<T>(Int32 id, Func<T> creatorFunc) where T : class
		{
			Boolean temp;
			return GetOrCreateObject(id, creatorFunc, out temp);
		}

		public T GetOrCreateObject<T>(Int32 id, Func<T> creatorFunc, out Boolean createdNewObject) where T : class
		{
			createdNewObject = false;
			// An entry of another type counts as missing and is overwritten: after SetObject(1,
			// "text"), GetOrCreateObject<List<Int32>>(1, f) calls f and replaces the string.
			var ob = GetObject<T>(id);
			if(ob == null) {
				// Need to create
				ob = creatorFunc();
				if(ob != null) {
					_objects[id] = ob;
					createdNewObject = true;
				}
			}
			return ob;
		}

		public T GetOrCreateObject<T>(Func<T> creatorFunc) where T : class
		{
			Boolean temp;
			return GetOrCreateObject(creatorFunc, out temp);
		}

		public T GetOrCreateObject<T>(Func<T> creatorFunc, out Boolean createdNewObject) where T : class
		{
			createdNewObject = false;
			// If the slot already holds something other than a T, the as cast returns null and
			// creatorFunc is not called; createdNewObject is true whenever the slot was empty,
			// even if creatorFunc returns null.
			if(_singleObject == null) {
				_singleObject = creatorFunc();
				createdNewObject = true;
			}

			return _singleObject as T;
		}

		#endregion


		#region Private fields

		private Dictionary<Int32, List<IGraphicsEntity>> _entityLists = null;
		private List<IGraphicsEntity> _entityList = null;
		private Dictionary<Int32, IGraphicsEntity> _singleEntities = null;
		private IGraphicsEntity _singleEntity = null;
		private Dictionary<Int32, Object> _objects = null;
		private Object _singleObject = null;

		#endregion
	}
}
