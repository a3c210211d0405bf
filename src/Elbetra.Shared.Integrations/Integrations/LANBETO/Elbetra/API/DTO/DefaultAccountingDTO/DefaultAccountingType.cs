/*
 * Kinds of default accounting entry, each serialized under an EnumMember name; unlike
 * AccountingRegisterType it includes Approver, omits Supplier and orders its members differently.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DefaultAccountingDTO;

public enum DefaultAccountingType
{
    [EnumMember(Value = "DIMENSION")] Dimension,

    [EnumMember(Value = "ACCOUNT")] Account,

    [EnumMember(Value = "PROJECT")] Project,

    [EnumMember(Value = "PROJECT_TASK")] ProjectTask,

    [EnumMember(Value = "APPROVER")] Approver,

    [EnumMember(Value = "DEFERRAL_CODE")] DeferralCode,

    [EnumMember(Value = "VAT_CODE")] VatCode
}
