/*
 * Central string constants for building API request paths: top-level resource segments, parameter
 * names in Param and fixed path segments in Path. Each is a const, so its value is copied into
 * calling code at compile time and callers must be rebuilt after a change.
 */
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API;

public static class Endpoint
{
    public const string Currency = "currencies";
    public const string Account = "accounts";
    public const string Supplier = "suppliers";
    public const string DeferralCode = "deferralcodes";
    public const string VatCode = "vatcodes";
    public const string DimensionType = "dimensiontypes";
    public const string DimensionValue = "dimensionvalues";
    public const string Project = "projects";
    public const string ProjectTask = "tasks";
    public const string ProjectManager = "projectmanager";
    public const string Period = "periods";
    public const string AccountingRulesUpdate = "accountingrules/erp";
    /// <summary>
    /// Built from AccountingRulesUpdate, so it evaluates to "accountingrules/erp/rules"; changing
    /// the base changes both constants.
    /// </summary>
    public const string AccountingRules = AccountingRulesUpdate + "/rules";
    public const string PurchaseOrder = "purchaseorders";
    public const string IntegrationConfiguration = "integrationconfigurations";
    public const string Invoices = "invoices";
    public const string Attachments = "attachments";
    public const string Receipts = "receipts";
    public const string Users = "users";
    public const string InvoiceLogs = "invoicelogs";
    public const string Tokens = "tokens";
    public const string Permissions = "permissions";
    public const string Inventory = "inventory";
    public const string FeatureFlags = "featureflags";
    public const string Ping = "ping";
    public const string Uom = "uoms";
    /// <summary>
    /// Contains its own slash, like AccountingRulesUpdate, so it names a nested path rather than a
    /// single segment.
    /// </summary>
    public const string Notifications = "notifications/emit";
    public const string AgentInfo = "agentinfo";

    /// <summary>
    /// Parameter names; OrganizationNumbers and OrganizationNumber differ only by the trailing s.
    /// </summary>
    public static class Param
    {
        public const string OrganizationNumbers = "organizationNumbers";
        public const string OrganizationNumber = "organizationNumber";
        public const string Organization = "organization";
        public const string Page = "page";
        public const string Size = "size";
        public const string Query = "query";
        public const string CreationTypes = "creationTypes";
    }

    /// <summary>
    /// Fixed path segments kept apart from the resource names above.
    /// </summary>
    public static class Path
    {
        public const string Static = "static";
        public const string Organizations = "organizations";
        public const string Customers = "customers";
        public const string Api = "api";
    }
}
