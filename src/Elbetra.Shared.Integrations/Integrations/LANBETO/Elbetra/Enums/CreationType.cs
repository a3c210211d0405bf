/*
 * Creation types with EnumMember names; Unknown is declared last, so it is value 5, not the
 * default, and AutoInvoice is 0.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;

public enum CreationType
{
    [EnumMember(Value = "AUTO_INVOICE")]
    AutoInvoice,

    [EnumMember(Value = "SMARTSCAN")] Smartscan,
    [EnumMember(Value = "MANUAL")]    Manual,

    [EnumMember(Value = "EACCOUNTING")]
    EAccounting,

    [EnumMember(Value = "HISTORY_IMPORT")] HistoryImport,
    [EnumMember(Value = "UNKNOWN")]        Unknown
}
