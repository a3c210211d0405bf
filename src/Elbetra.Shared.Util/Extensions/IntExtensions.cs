/*
 * Compares a plain or nullable status-code int with an HttpStatusCode; null never matches.
 */
using System.Net;

namespace Elbetra.Shared.Util.Extensions;

public static class IntExtensions
{
    public static bool IsStatusCode(this int? source, HttpStatusCode code) => source != null && source.Value.IsStatusCode(code);
    public static bool IsStatusCode(this int source, HttpStatusCode code) => source == (int)code;
}
