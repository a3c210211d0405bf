/*
 * Landed-cost allocation choices, each bound by EnumMember to a BY_ wire name; numeric values
 * follow declaration order.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.LandedCostDTO.Enums;

public enum AllocationMethod
{
    [EnumMember(Value = "BY_QUANTITY")] ByQuantity,
    [EnumMember(Value = "BY_COST")] ByCost,
    [EnumMember(Value = "BY_WEIGHT")] ByWeight,
    [EnumMember(Value = "BY_VOLUME")] ByVolume,

    [EnumMember(Value = "BY_AMOUNT")] None
}
