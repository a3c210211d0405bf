/*
 * Phases relative to approval, declared in order before, during and after, with matching
 * EnumMember wire names.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO.Enums;

public enum TriggerPhase
{
    [EnumMember(Value = "BEFORE_APPROVAL")]
    BeforeApproval,

    [EnumMember(Value = "DURING_APPROVAL")]
    DuringApproval,

    [EnumMember(Value = "AFTER_APPROVAL")]
    AfterApproval
}
