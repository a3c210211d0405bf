/*
 * Categories of integration work, each mapped by EnumMember to an upper-case, underscore-separated
 * name for serialization.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations;

public enum IntegrationPartCategory
{
    [EnumMember(Value = "IMPORT")] Import,
    [EnumMember(Value = "EXPORT")] Export,

    [EnumMember(Value = "CHECK_STATUS")] CheckStatus,

    [EnumMember(Value = "INVOICE_HISTORY_IMPORT")]
    InvoiceHistoryImport
}
