/*
 * Holds one page of a paged JSON response, with paging counters beside the typed Content list.
 * Content starts empty, so a response without content gives an empty list, not null.
 */
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PageDTO;

/// <summary>
///     Generic wrapper for a paged request response.
/// </summary>
public class Page<T>
{
    [JsonProperty("pageNumber")]
    public int PageNumber { get; set; }

    [JsonProperty("pageSize")]
    public int PageSize { get; set; }

    [JsonProperty("totalPages")]
    public int TotalPages { get; set; }

    [JsonProperty("numberOfElements")]
    public int NumberOfElements { get; set; }

    [JsonProperty("totalElements")]
    public int TotalElements { get; set; }

    /// <summary>
    /// Taken from the response as sent; it is not derived here from PageNumber and TotalPages.
    /// </summary>
    [JsonProperty("lastPage")]
    public bool LastPage { get; set; }

    [JsonProperty("content")]
    public List<T> Content { get; set; } = [];
}
