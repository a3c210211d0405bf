/*
 * Payment terms are either DAYS or OTHER on the wire.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PaymentTermsDTO;

public enum PaymentTermsType
{
    [EnumMember(Value = "DAYS")] Days,
    [EnumMember(Value = "OTHER")] Other
}
