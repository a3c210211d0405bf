/*
 * Project lifecycle states with EnumMember wire names; PendingApproval is declared first, so it is
 * value 0 and the default.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;

public enum ProjectStatus
{
    [EnumMember(Value = "PENDING_APPROVAL")]
    PendingApproval,

    [EnumMember(Value = "PLANNED")]     Planned,
    [EnumMember(Value = "ACTIVE")]      Active,
    [EnumMember(Value = "COMPLETED")]   Completed,
    [EnumMember(Value = "CANCELLED")]   Cancelled,
    [EnumMember(Value = "ON_HOLD")]     OnHold
}
