/*
 * Method attribute that carries a display name for an inspector button.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
public sealed class InspectorButtonAttribute : Attribute
{
    public InspectorButtonAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; set; }
}
