/*
 * Defines the configuration keys the integrations read, each as a static property of an AppConfig
 * subclass whose constructor only passes the key to the base.
 */
using Elbetra.Shared.Util.Config;

namespace Elbetra.Shared.Integrations.Config;

public class IntegrationAppConfig : AppConfig
{
    public IntegrationAppConfig(string key) : base(key)
    {
    }

    /// <summary>
    /// Each getter builds a new instance on every access, so two reads of the same property give
    /// two objects with the same key; the keys are kept exactly as written, in both upper-case and
    /// lower-case hyphenated forms.
    /// </summary>
    public static IntegrationAppConfig InvoiceApi => new("INVOICE_API");
    public static IntegrationAppConfig ClientUrl => new("CLIENT_URL");
    public static IntegrationAppConfig AuthorizedClients => new("AUTHORIZED_CLIENTS");
    public static IntegrationAppConfig IamClientId => new("iam-client-id");
    public static IntegrationAppConfig IamClientSecret => new("iam-client-secret");
    public static IntegrationAppConfig IamTokenIssuer => new("IAM_TOKEN_ISSUER");
    public static IntegrationAppConfig IamDomain => new("IAM_DOMAIN");
    public static IntegrationAppConfig IamAudience => new("IAM_AUDIENCE");
}
