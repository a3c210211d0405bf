using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Utils;

public static class PaginationUtil
{
    private const string prefix = "elbetra-";
    
    /**
     * Paginate a sequence of values into smaller pages of a given size.
     *
     * The method iterates through the values and constructs pages of the specified size,
     * passing each page to the provided function along with pagination metadata.
     */
    public static async Task PaginateAsync<T>(this List<T> values, int limit, Func<IEnumerable<T>, Dictionary<string, string>, Task> func)
    {
        var offset = 0; 
        var pageNumber = 1; 
        // Example: 25 values with limit 10 give 3 pages of 10, 10 and 5 values. An empty list
        // gives 0 pages, and func is never called.
        var totalPages = (int)Math.Ceiling((double)values.Count / limit);
        var size = FindSize(values.Count, offset, limit);
        // The same dictionary is passed to every call and changed between pages, so a callback
        // that keeps it must copy it.
        var headers = new Dictionary<string, string>
        {
            { prefix + "page-size", $"{limit}" },
            { prefix + "total-pages", $"{totalPages}" },
            { prefix + "total-elements", $"{values.Count}" }
        };

        while (size != 0)
        {
            headers[prefix + "page-number"] = $"{pageNumber}";
            // A bool formats as "True" or "False", so only the page whose number equals totalPages
            // is marked "True".
            headers[prefix + "last-page"] = $"{pageNumber.Equals(totalPages)}";
            headers[prefix + "number-of-elements"] = $"{size}";
            
            await func(values.GetRange(offset, size), headers);
            
            // The next offset is worked out from the page number, so page 2 starts at limit and
            // page 3 at 2 * limit.
            offset = pageNumber * limit;
            pageNumber += 1;
            size = FindSize(values.Count, offset, limit);
        }
    }

    /// <summary>
    /// Returns a full page while enough values remain, then the remainder, then 0, which ends the
    /// loop.
    /// </summary>
    private static int FindSize(int count, int offset, int limit)
    {
        if (count >= offset + limit)
            return limit;
        else if (count < offset + limit && count > offset)
            return count - offset;
        else
            return 0;
    }
}
