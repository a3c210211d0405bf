/*
 * Invoice states, each with an EnumMember wire name, plus a TypeConverter attribute so
 * TypeDescriptor-based conversions use EnumTypeConverter<InvoiceStatus>. Unknown is value 0 and
 * therefore the default.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Elbetra.Shared.Util.Converters;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;

[TypeConverter(typeof(EnumTypeConverter<InvoiceStatus>))]
public enum InvoiceStatus
{
    [EnumMember(Value = "UNKNOWN")] Unknown,

    [EnumMember(Value = "IMPORTED")]   Imported,
    [EnumMember(Value = "NEW")]        New,
    [EnumMember(Value = "DRAFT")]      Draft,
    [EnumMember(Value = "DUPLICATE")]  Duplicate,

    [EnumMember(Value = "UNKNOWN_SUPPLIER")]
    UnknownSupplier,

    /// <summary>
    /// ReadyPrelReg and AwaitingPrelReg pair with ReadyDefReg and AwaitingDefReg further down, and
    /// each side has its own error member near the end.
    /// </summary>
    [EnumMember(Value = "READY_PREL_REG")]
    ReadyPrelReg,

    [EnumMember(Value = "AWAITING_PREL_REG")]
    AwaitingPrelReg,

    [EnumMember(Value = "APPROVAL")] Approval,

    [EnumMember(Value = "CHANGED_ACCOUNTING")]
    ChangedAccounting,

    [EnumMember(Value = "FINAL_REVIEW")]    FinalReview,
    [EnumMember(Value = "READY_DEF_REG")]   ReadyDefReg,
    [EnumMember(Value = "AWAITING_DEF_REG")] AwaitingDefReg,
    [EnumMember(Value = "DEF_REG")]         DefReg,
    [EnumMember(Value = "PAID")]            Paid,

    [EnumMember(Value = "ERROR_PREL_REG")]
    ErrorPrelReg,

    [EnumMember(Value = "ERROR_DEF_REG")]
    ErrorDefReg,

    /// <summary>
    /// Deleted is last, value 17.
    /// </summary>
    [EnumMember(Value = "DELETED")] Deleted
}
