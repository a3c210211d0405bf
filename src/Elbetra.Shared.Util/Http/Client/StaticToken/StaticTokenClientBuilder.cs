/*
 * Fluent builder for a StaticTokenClient that sets the server URL, an optional timeout and a fixed
 * token on one instance. Build rejects a missing or empty URL or token before returning that same
 * instance.
 */
using System;

namespace Elbetra.Shared.Util.Http.Client.StaticToken;

public class StaticTokenClientBuilder {
    private readonly StaticTokenClient _client;

    private StaticTokenClientBuilder() {
        _client = new StaticTokenClient();
    }

    public static StaticTokenClientBuilder Create() => new StaticTokenClientBuilder();

    public StaticTokenClientBuilder WithServerUrl(string serverUrl) {
        _client.ServerUrl = serverUrl;
        return this;
    }

    public StaticTokenClientBuilder WithTimeout(TimeSpan timeout) {
        _client.Timeout = timeout;
        return this;
    }

    public StaticTokenClientBuilder WithToken(string token) {
        _client.Token = token;
        return this;
    }

    /// <summary>
    /// Timeout is not checked, so leaving it unset is allowed.
    /// </summary>
    public StaticTokenClient Build() {
        if (string.IsNullOrEmpty(_client.ServerUrl))
            throw new ArgumentException("Server URL must be set.", nameof(_client.ServerUrl));

        if (string.IsNullOrEmpty(_client.Token))
            throw new ArgumentException("Token must be set.", nameof(_client.Token));

        return _client;
    }
}
