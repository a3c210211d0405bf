namespace Elbetra.Shared.Util.Http.Client.OAuth2;

/// <summary>
/// Where the client id and secret go in a token request.
/// </summary>
public enum ClientAuthentication {
    BasicAuthHeader,
    ClientCredentialsBody
}
