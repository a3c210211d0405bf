/*
 * Relation values used by default-accounting data, with EnumMember wire names; Unknown is declared
 * first, so it is value 0 and the enum's default.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DefaultAccountingDTO;

public enum AccountingRelation
{
    [EnumMember(Value = "UNKNOWN")] Unknown,
    [EnumMember(Value = "FORCED")] Forced,
    [EnumMember(Value = "MANDATORY")] Mandatory,

    [EnumMember(Value = "MANDATORY_PRESELECTED")]
    MandatoryPreselected,

    [EnumMember(Value = "PRESELECTED")] Preselected,

    [EnumMember(Value = "BLOCKED")] Blocked,
    [EnumMember(Value = "RESTRICTED")] Restricted
}
