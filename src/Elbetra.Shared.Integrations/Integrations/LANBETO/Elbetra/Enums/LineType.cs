/*
 * Line kinds, each with an EnumMember wire name; InvoiceLine is value 0 and LandedCostLine, the
 * last, is value 5.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;

public enum LineType
{
    [EnumMember(Value = "INVOICE_LINE")]
    InvoiceLine,

    [EnumMember(Value = "SUPPLIER_DEBT_LINE")]
    SupplierDebtLine,
    [EnumMember(Value = "VAT_LINE")]
    VatLine,

    [EnumMember(Value = "ROUNDING_LINE")]
    RoundingLine,

    [EnumMember(Value = "ACCOUNTING_TEMPLATE_LINE")]
    AccountingTemplateLine,

    [EnumMember(Value = "LANDED_COST_LINE")]
    LandedCostLine
}
