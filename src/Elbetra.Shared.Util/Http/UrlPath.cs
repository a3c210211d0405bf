using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Elbetra.Shared.Util.Http;

/// <summary>
/// Represents a RESTful URL path, encapsulating its segments, query parameters, and expanded resources.
/// </summary>
/// <remarks>
/// Provides a fluent interface for applying path segments, query values, and expands.
/// <br/> Can be created with the static <see cref="Create"/>.
/// </remarks>
public class UrlPath
{
    /// <summary>
    /// List of path segments.
    /// </summary>
    public List<object> Segments { get; } = [];

    /// <summary>
    /// List of expanded resources.
    /// </summary>
    public List<string> Expands { get; private set; } = [];

    /// <summary>
    /// Dictionary of query values as key-value pairs.
    /// </summary>
    public Dictionary<string, string> Query { get; } = [];

    private UrlPath() { }

    /// <summary>
    /// Creates a new <see cref="UrlPath"/> instance with the specified path segments.
    /// </summary>
    /// <param name="path">An array of objects representing segments of the path.</param>
    /// <returns>A new <see cref="UrlPath"/> instance initialized with the provided path segments.</returns>
    public static UrlPath Create(params object[] path)
    {
        var urlPath = new UrlPath();
        // The null check keeps Create() safe when null is passed as the params array.
        if (path?.Length > 0)
            urlPath.AddPath(path);
        return urlPath;
    }

    /// <summary>
    /// Adds an array of path segments to the current path.
    /// </summary>
    /// <param name="parts">Array of path segments.</param>
    /// <returns></returns>
    public UrlPath AddPath(params object[] parts)
    {
        Segments.AddRange(parts);
        return this;
    }

    /// <summary>
    /// Adds a query parameter to the collection.
    /// </summary>
    /// <param name="key">The query parameter's key.</param>
    /// <param name="value">The query parameter's value.</param>
    /// <returns></returns>
    public UrlPath AddParam(string key, object value)
    {
        // Collections become one comma-joined value, e.g. [1, 2, 3] gives "1,2,3"; a string is not
        // treated as a collection here.
        // Setting by key means a repeated key overwrites the earlier value.
        if (value is string || value is not IEnumerable collection)
            this.Query[key] = $"{value}";
        else
            this.Query[key] = string.Join(",", collection.Cast<object>());
        return this;
    }

    /// <summary>
    /// Adds a query parameter to the collection if the condition is true.
    /// </summary>
    /// <param name="condition">The condition (true/false)</param>
    /// <param name="key">The query parameter's key.</param>
    /// <param name="value">The query parameter's value.</param>
    /// <returns></returns>
    public UrlPath AddParamIf(bool condition, string key, object value)
    {
        return condition ? AddParam(key, value) : this;
    }

    /// <summary>
    /// Adds parameters to the collection.
    /// </summary>
    /// <param name="parameters">The params to add.</param>
    /// <returns></returns>
    public UrlPath AddParamsIfNotNull(Dictionary<string, object>? parameters)
    {
        if (parameters is null) return this;
        foreach (var (key, value) in parameters)
            this.AddParam(key, value);
        return this;
    }

    /// <summary>
    /// Specifies resources to be expanded during retrieval.
    /// </summary>
    /// <param name="expands">The resources to expand.</param>
    /// <returns></returns>
    public UrlPath Expand(params string[] expands)
    {
        // Replaces any earlier expands rather than appending to them.
        this.Expands = [.. expands];
        return this;
    }

    /// <inheritdoc cref="Query"/>
    public bool TryGetQueryValue(string key, [NotNullWhen(true)] out object? value)
    {
        // For a missing key the default pair has a null Key, which is how absence is detected.
        var (k, v) = this.Query.FirstOrDefault((q) => q.Key == key);
        value = v;
        return k is not null;
    }

    /// <summary>
    /// Generates a complete URL path, including segments, query parameters, and expands.
    /// </summary>
    /// <returns>A string representation of the complete URL path.</returns>
    public string GenerateUrlPath()
    {
        // Segments, keys and values are joined as given with no URL encoding, so callers must pass
        // already-safe text.
        var segments = string.Join("/", this.Segments);
        var query = string.Join("&", this.Query.Select(q => q.Key + "=" + q.Value));
        var expands = string.Join(",", this.Expands);
        // The "?" and "&expand=" are always emitted, even with no query or expands, e.g.
        // Create("a", 1) gives "a/1?&expand=".
        return $"{segments}?{query}&expand={expands}";
    }
}
