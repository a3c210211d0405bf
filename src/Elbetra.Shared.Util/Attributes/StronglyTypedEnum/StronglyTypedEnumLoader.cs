using System.Reflection;
using System.Runtime.CompilerServices;

namespace Elbetra.Shared.Util.Attributes.StronglyTypedEnum;

/// <summary>
/// Forces the static setup of marked classes up front, so their registries are filled before first
/// use.
/// </summary>
public static class StronglyTypedEnumLoader
{
    /// <summary>
    /// Runs the static initialiser of every loaded class marked with StronglyTypedEnumAttribute.
    /// </summary>
    public static void Load()
    {
        // Only assemblies already loaded when Load runs are scanned.
        foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(GetLoadableTypes))
        {
            // Passing false means the attribute must sit on the class itself. Subclasses of a
            // marked class are not picked up.
            if (type.IsClass && type.GetCustomAttribute<StronglyTypedEnumAttribute>(false) is not null)
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        }
    }

    private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            // The types that did load are kept, and OfType drops the null entries left by the ones
            // that failed.
            return e.Types.OfType<Type>();
        }
    }
}
