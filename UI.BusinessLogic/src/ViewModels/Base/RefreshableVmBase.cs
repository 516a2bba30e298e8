/*
 * Forwards ProcessorRefresh and OnCultureChanged calls from a view model to its child IRefreshable
 * members, which it finds by reflection. RefreshFieldsOnly picks one of two lookups. The property
 * lookup takes properties marked with RefreshableAttribute and caches them per instance. The field
 * lookup takes fields and caches them per concrete type in a shared static dictionary under a
 * lock. Both lookups read current values on every call and drop nulls, so children assigned after
 * the first call are still reached.
 */
using GARSALIA.Core;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Base
{
	public abstract class RefreshableVmBase : GarsaliaLightVmBase, IRefreshable, ICultureChanged
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("RefreshableVmBase");

		/// <summary>
		/// This is to be used in conjunction with [Refreshable(RefreshableType.Property)]
		/// Since fields can be assigned to over and over, we get a memory leak
		/// when we're reassigning values
		/// </summary>
		private static readonly GarsaliaThreadSafeDictionary<Type, List<FieldInfo>> _refreshableFields = new GarsaliaThreadSafeDictionary<Type, List<FieldInfo>>();

		/// <summary>
		/// Receives the per-type list from the shared cache; it is written only inside the lock on
		/// _refreshableFields.
		/// </summary>
		private List<FieldInfo> _fieldInfos;

		protected List<IRefreshable> GetRefreshables => GetRefreshablesFromReflectionDictionary();

		private List<IRefreshable> GetRefreshablesFromReflectionDictionary()
		{
			if (RefreshFieldsOnly)
			{
				return GetRefreshableFields();
			}

			return GetRefreshableProperties();
		}

		private List<PropertyInfo> _propertyInfos;

		public List<IRefreshable> GetRefreshableProperties()
		{
			if (_propertyInfos == null)
			{
				// Built once per instance on first use. A property must be both assignable to
				// IRefreshable and carry a RefreshableAttribute.
				_propertyInfos = 
					ReflectionHelper.GetProperties(this)
					.Where(p => typeof(IRefreshable).IsAssignableFrom(p.PropertyType))
					.Select(p => new { p, attr = p.GetCustomAttributes().FirstOrDefault(a => a is RefreshableAttribute) })
					.Where(a => a.attr != null)
					.Select(a => a.p)
					.ToList();
			}

			return _propertyInfos
				.Select(p => new { p, v = p.GetValue(this) })
				.Select(
					p =>
					{
						try
						{
							return p.v as IRefreshable;
						}
						catch (Exception ex)
						{
							logger.Error("Unable to retrieve value for property " +
							             p.p.Name + " in class " +
							             GetType().Name, ex);
							return null;
						}
					}
				)
				.Where(p => p != null)
				.ToList();
		}

		private List<IRefreshable> GetRefreshableFields()
		{
			lock (_refreshableFields)
			{
				// Keyed by the runtime type, so each subclass gets its own entry. The lock keeps
				// the lookup and the Add together, so two threads can't both add the same type.
				if (!_refreshableFields.TryGetValue(GetType(), out _fieldInfos))
				{
					_fieldInfos =
						ReflectionHelper.GetFields(this)
							.Where(p => typeof(IRefreshable).IsAssignableFrom(p.FieldType))
							.ToList();

					_refreshableFields.Add(GetType(), _fieldInfos);
				}
			}

			return _fieldInfos
				.Select(p => new {p, v = p.GetValue(this)})
				.Select(
					p =>
					{
						try
						{
							return p.v as IRefreshable;
						}
						catch (Exception ex)
						{
							logger.Error("Unable to retrieve value for property " +
							             p.p.Name + " in class " +
							             GetType().Name, ex);
							return null;
						}
					}
				)
				.Where(p => p != null)
				.ToList();
		}

		public virtual void ProcessorRefresh()
		{
			foreach (var prop in GetRefreshables)
			{
				prop?.ProcessorRefresh();
			}
		}

		protected RefreshableVmBase() 
		{

		}

		/// <summary>
		/// False by default, so the attributed-property lookup is used unless a subclass overrides
		/// this.
		/// </summary>
		protected virtual bool RefreshFieldsOnly { get; } = false;

		/// <summary>
		/// Tell any IRefreshable properties to call the 
		/// culture changed method on themselves
		/// </summary>
		public virtual void OnCultureChanged()
		{
			// Children that implement only IRefreshable are skipped here and get no culture call.
			foreach (var cco in GetRefreshables.OfType<ICultureChanged>())
			{
				cco.OnCultureChanged();
			}
		}
	}
}
