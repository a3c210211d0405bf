using System.Diagnostics.CodeAnalysis;

namespace Elbetra.Shared.Util.Extensions;

/// <summary>
/// List and sequence helpers. They include eager *AsList wrappers around LINQ, emptiness checks
/// that handle null, lookups of the first element, removal by predicate, and conditional adds that
/// skip null and blank strings.
/// </summary>
public static class EnumerableExtensions
{
    /// <summary>
    /// Only source is null-checked; a null action fails on the first element instead.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        ArgumentNullException.ThrowIfNull(source);
        foreach (var element in source)
            action(element);
    }
    
    /// <summary>
    /// Removes and returns the first match. When nothing matches, the list is left as it is and
    /// default is returned, so for value types "not found" cannot be told from a default item.
    /// </summary>
    public static T? Pop<T>(this List<T> source, Predicate<T> predicate)
    {
        var index = source.FindIndex(predicate);
        var item = index < 0 ? default : source[index];
        
        if (index >= 0)
            source.RemoveAt(index);

        return item;
    }

    /// <summary>
    /// Indexes start at 0.
    /// </summary>
    public static IEnumerable<(T element, int index)> WithIndex<T>(this List<T> source)
    {
        var index = 0;
        foreach (var item in source)
            yield return (item, index++);
    }

    /// <summary>
    /// Each *AsList overload runs the query immediately, so later changes to the source do not show
    /// in the returned list.
    /// </summary>
    public static List<TResult> SelectAsList<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) => source.Select(selector).ToList();
    public static List<TResult> SelectAsList<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, int, TResult> selector) => source.Select(selector).ToList();
    public static List<TResult> SelectManyAsList<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TResult>> selector) => source.SelectMany(selector).ToList();

    public static List<IGrouping<TKey, TSource>> GroupByAsList<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector) => source.GroupBy(selector).ToList();
    public static List<IGrouping<TKey, TSource>> GroupByAsList<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IEqualityComparer<TKey> comparer) => source.GroupBy(selector, comparer).ToList();

    public static List<TSource> WhereAsList<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) => source.Where(predicate).ToList();
    
    /// <summary>
    /// Groups whose key is null are dropped.
    /// </summary>
    public static List<IGrouping<TKey, TSource>> WhereKeyNotNull<TSource, TKey>
        (this IEnumerable<IGrouping<TKey, TSource>> source) => source.Where(g => g.Key != null).Select(g => g).ToList();
    
    /// <summary>
    /// Stays lazy, so the filter runs only when the result is enumerated.
    /// </summary>
    public static IEnumerable<TSource> NotNull<TSource>(this IEnumerable<TSource> source) => source.Where(e => e != null).Select(e => e);

    /// <summary>
    /// A null source gives false, so IsEmpty on null gives true.
    /// </summary>
    public static bool IsNotEmpty<TSource>
        ([NotNullWhen(true)] this IEnumerable<TSource> source) => source is not null && source.Any();

    public static bool IsEmpty<TSource>
        ([NotNullWhen(false)] this IEnumerable<TSource> source) => !source.IsNotEmpty();

    public static bool TryGetFirst<TSource>
        (this IEnumerable<TSource> source, [NotNullWhen(true)] out TSource value)
    {
        // The whole sequence is materialised even though only the first element is used.
        var list = source.ToList();
        if (list.Count == 0)
        {
            value = default!;
            return false;
        }
        
        value = list.First();
        // A null first element returns false with value null, just as an empty sequence does.
        return value is not null;
    }
    
    public static void AddIfNotEmpty<T>(this List<T> source, T value)
    {
        // For a value type the null case never matches, so 0 or any other default value is still
        // added.
        switch (value)
        {
            case null: return;
            case string str when str.IsBlank(): return;
        }
        
        source.Add(value);
    }

    /// <summary>
    /// Only the input is checked, not what itemCreator returns, so a null result is still added.
    /// </summary>
    public static void AddIfNotEmpty<TIn, TOut>(this List<TOut> source, TIn value, Func<TIn, TOut> itemCreator)
    {
        switch (value)
        {
            case null: return;
            case string str when str.IsBlank(): return;
        }
        
        source.Add(itemCreator(value));
    }
}
