/*
 * Holds fixed lists of dotted relation paths, named for integration configurations, invoices and
 * purchase orders; each dot steps into a nested relation, as in supplier.costAccount.
 */
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;

public static class ElbetraClientExpand
{
    /// <summary>
    /// Static readonly fixes the array references but not their elements, so writing into an
    /// element changes the list for every user.
    /// </summary>
    public static readonly string[] IntegrationConfigExpands = [
        "organization",
        "organization.currency",
        "organization.supplierPrelCostAccount",
        "organization.roundingAccount"
    ];

    /// <summary>
    /// Lists both parents and children, such as supplier and supplier.costAccount, and includes the
    /// account and dimension values of the rounding, supplier-debt and VAT lines.
    /// </summary>
    public static readonly string[] InvoiceExpands =
    [
        "currency",
        "supplier",
        "supplier.costAccount",
        "supplier.debtAccount",
        "supplier.prelCostAccount",
        "organization",
        "organization.roundingAccount",
        "organization.supplierDebtAccount",
        "organization.vatAccount",
        "lines.dimensionValues.dimensionType",
        "lines.deferral.account",
        "lines.vatCode",
        "lines.account",
        "lines.project",
        "lines.projectTask",
        "attachments.url",
        "roundingLine",
        "roundingLine.account",
        "roundingLine.dimensionValues",
        "supplierDebtLine",
        "supplierDebtLine.account",
        "supplierDebtLine.dimensionValues",
        "vatLine",
        "vatLine.account",
        "vatLine.dimensionValues",
        "prelPeriod",
        "period",
        "tags",
        "notes",
        "notes.user",
    ];

    /// <summary>
    /// A smaller set: supplier and organization without their accounts, plus line relations.
    /// </summary>
    public static readonly string[] PurchaseOrderExpands = [
        "currency",
        "supplier",
        "organization",
        "lines.vatCode",
        "lines.account",
        "lines.dimensionValues.dimensionType",
        "lines.project",
        "lines.projectTask",
    ];
}
