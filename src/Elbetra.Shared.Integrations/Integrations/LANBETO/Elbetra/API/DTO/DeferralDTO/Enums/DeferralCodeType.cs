/*
 * Deferral code kinds, written as DEFAULT or DATES through EnumMember.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DeferralDTO.Enums;

public enum DeferralCodeType
{
    [EnumMember(Value = "DEFAULT")] Default,
    [EnumMember(Value = "DATES")] Dates
}
