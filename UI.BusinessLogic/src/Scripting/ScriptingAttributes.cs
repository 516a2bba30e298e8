/*
 * Declares attributes that mark classes, interfaces, methods and properties for scripting, each
 * carrying a description, together with list types that hold autocomplete candidate values per
 * argument type. The Parameter, Input and Output attributes tag their descriptions with a
 * bracketed prefix when they are constructed.
 */
using System;
using System.Collections.Generic;
using UI.BusinessLogic.Scripting;

namespace UI.BusinessLogic.Scripting
{
    /// <summary>
    /// Inherited is false, so an override of a marked method does not carry the mark.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class AutoCompleteAttribute : Attribute
    {
        public AutoCompleteAttribute() { }
    }

    /// <summary>
    /// Holds the candidate values, each with a description, for one argument type; the type is set
    /// only at construction.
    /// </summary>
    public class AutoCompleteItem : List<ValueDetail>
    {
        public AutoCompleteItem(Type argType)
        {
            ArgumentType = argType;
        }
        public Type ArgumentType { get; private set; }
        public bool InAList { get; set; }
    }

    public class AutoCompleteItems : List<AutoCompleteItem>
    {
    };


    /// <summary>
    /// Inherited covers derived classes, but reflection does not pass attributes from an interface
    /// on to the classes that implement it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true, AllowMultiple = false)]
    public class ExposeToScripting : Attribute
    {
        public string Description { get; set; }
        public ExposeToScripting(string description = null)
        {
            this.Description = description;
        }
    }

    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class RunAttribute : Attribute
    {
        public string Description { get; set; }
        public RunAttribute(string description)
        {
            this.Description = description;
        }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class ParameterAttribute : Attribute
    {
        public string Description { get; set; }
        public ParameterAttribute(string description)
        {
            // The prefix is added only here; assigning Description later replaces the text without
            // the tag.
            this.Description = "[PARAMETER] " + description;
        }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class InputAttribute : Attribute
    {
        public string Description { get; set; }
        public InputAttribute(string description)
        {
            // Same pattern as ParameterAttribute, with an [INPUT] tag that a later assignment to
            // Description would drop.
            this.Description = "[INPUT] " + description;
        }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class OutputAttribute : Attribute
    {
        public string Description { get; set; }
        public OutputAttribute(string description)
        {
            // Same pattern again, with an [OUTPUT] tag added only at construction.
            this.Description = "[OUTPUT] " + description;
        }
    }

    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class ScriptableMethodAttribute : Attribute
    {
        public string Description { get; set; }
        /// <summary>
        /// Nullable, so an unset order can be told apart from zero.
        /// </summary>
        public int? Order { get; set; }
        public ScriptableMethodAttribute(string description)
        {
            this.Description = description;
        }
    }

    /// <summary>
    /// One autocomplete candidate: any object as the value, plus its description.
    /// </summary>
    public class ValueDetail
    {
        public Object Value { get; set; }
        public string Description { get; set; }
    }
}
