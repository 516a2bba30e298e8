using System;

namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// Allows IL-generated, or dictionary-backed accessor classes to be a class member.
    /// </summary>
    public interface IPropFieldEx
    {
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="value">The value.</param>
        void SetValue(object instance, object value, bool safelySet = true);

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns></returns>
        object GetValue(object instance);

        /// <summary>
        /// Gets a value indicating whether this instance is value type.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is value type; otherwise, <c>false</c>.
        /// </value>
        bool IsValueType { get; }

        /// <summary>
        /// Gets the name of this member (property or field).
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// IL-type checks a Type and compares it to the contained member.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        bool TypeCheck(Type type);
    }
}
