/*
 * Reads the EnumMemberAttribute text of an enum value, returning null when the member has none.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Elbetra.Shared.Util.Extensions;

public static class GenericExtensions
{
    /// <summary>
    /// Looks up the member on T first, then on the runtime type, which matters when T is Enum
    /// itself; a combined flags value such as "A, B" names no member and gives null.
    /// </summary>
    public static string? EnumMember<T>(this T value) where T : Enum =>
        typeof(T).GetTypeInfo().DeclaredMembers
            .SingleOrDefault(x => x.Name == value.ToString())
            ?.GetCustomAttribute<EnumMemberAttribute>(false)?.Value
        ?? value.GetType().GetTypeInfo().DeclaredMembers
            .SingleOrDefault(x => x.Name == value.ToString())
            ?.GetCustomAttribute<EnumMemberAttribute>(false)?.Value;

    public static string? EnumMember<T>(this T? value) where T : struct, Enum =>
        value.HasValue
            ? value.GetValueOrDefault().EnumMember()
            : null;
}
