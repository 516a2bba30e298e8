/*
 * Marks a class or field with an optional template key, which stays null when the constructor gets
 * no argument.
 */
using System;

namespace UI.Interfaces.Attributes;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
public class TemplateAttribute : Attribute
{
	public TemplateAttribute(string key = null)
	{
		Key = key;
	}
	public string Key { get; set; }
}
