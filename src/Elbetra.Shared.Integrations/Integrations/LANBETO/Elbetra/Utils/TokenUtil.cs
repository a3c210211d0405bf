/*
 * Builds a token keyword from an identifier and an integration name: the identifier, an
 * underscore, then the string that EnumMember() returns for the integration name.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;
using Elbetra.Shared.Util.Extensions;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Utils;

public static class TokenUtil
{
    public static string GetTokenKeyword(string identifier, IntegrationName integrationName) => 
        $"{identifier}_{integrationName.EnumMember()}";
}
