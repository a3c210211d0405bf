/*
 * Unit-of-measure direction values, MULTIPLY or DIVIDE, matching their wire names.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.UomDTO.Enums;

public enum UnitMultDiv
{
    [EnumMember(Value = "MULTIPLY")] MULTIPLY,
    [EnumMember(Value = "DIVIDE")] DIVIDE
}
