/*
 * Bearer client with a fixed, settable token that is returned even when a refresh is forced; it
 * overrides Timeout without a value, so requests use the 100-second fallback.
 */
using Elbetra.Shared.Util.Http.Throttling;

namespace Elbetra.Shared.Util.Http.Client.StaticToken;

public class StaticTokenClient : BearerTokenClient
{
    #region properties

    internal override string?         ServerUrl     { get; set; }
    internal override TimeSpan?       Timeout       { get; set; }
    internal override TimeThrottler?  Throttle      { get; set; }

    internal string? Token { get; set; }

    #endregion

    #region methods

    internal override Task<string?>     GetAccessToken(bool forceRefresh = false) => Task.FromResult(Token);

    #endregion

    #region properties

    internal override Dictionary<string, string>? DefaultHeaders { get; set; } = new();

    #endregion
}
