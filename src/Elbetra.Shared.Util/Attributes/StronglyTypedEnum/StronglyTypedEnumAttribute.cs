namespace Elbetra.Shared.Util.Attributes.StronglyTypedEnum;

/// <summary>
/// Marks a class whose static properties form a registry that StronglyTypedEnumLoader fills at start.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class StronglyTypedEnumAttribute : Attribute;
