using UnityEngine;

/// <summary>
/// Inspector-only: draws a titled separator line above the field. It has no effect at run time.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field)]
public class SeparatorAttribute : PropertyAttribute
{
    public readonly string title;

    public SeparatorAttribute(string title)
    {
        this.title = title;
    }
}
