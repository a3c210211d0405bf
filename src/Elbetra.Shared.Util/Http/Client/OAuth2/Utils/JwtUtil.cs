/*
 * Reads JWT payloads without checking signatures, because DefaultBuilder turns verification off.
 * IsValid therefore judges only the exp claim through JwtToken.IsExpired, and GetClaim returns any
 * claim by name.
 */
using JWT;
using JWT.Builder;
using JWT.Serializers;
using Elbetra.Shared.Util.Http.Client.OAuth2.DTO;

namespace Elbetra.Shared.Util.Http.Client.OAuth2.Utils;

public static class JwtUtil {
    /// <summary>
    /// Returns false for null or empty and otherwise whether the token is not expired.
    /// </summary>
    public static bool IsValid(string? token) {
        if(string.IsNullOrEmpty(token))
            return false;
        
        var decodedToken = DefaultBuilder().Decode<JwtToken>(token);
        return !decodedToken.IsExpired();
    }
    
    public static T? GetClaim<T>(string? token, string claim) {
        if (string.IsNullOrEmpty(token))
            throw new Exception("Token is null or empty");
        
        var claims = DefaultBuilder().Decode<dynamic>(token);
        // The dynamic claim value is cast straight to T, so T must match the type Json.NET
        // produced for that claim.
        return (T)claims[claim];
    }

    private static JwtBuilder DefaultBuilder() => JwtBuilder.Create()
        .WithSerializer(new JsonNetSerializer())
        .WithVerifySignature(false);
}
