namespace Elbetra.Shared.Util.Common;

/// <summary>
/// A property holding a wrapper was given, even when the wrapped value is null; a null property
/// was never set.
/// </summary>
public class NullableWrapper<T>(T? value)
{
	public bool HasValue => Value is not null;
	public T? Value { get; } = value;
}
