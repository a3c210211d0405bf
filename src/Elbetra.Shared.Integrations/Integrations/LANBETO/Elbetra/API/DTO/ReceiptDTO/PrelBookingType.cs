/*
 * Booking types for receipts; JsonConverter passes PrelBookingType.Unknown to SafeEnumConverter,
 * and Unknown alone has a lower-case wire name.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Elbetra.Shared.Util.Converters;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ReceiptDTO;

[JsonConverter(typeof(SafeEnumConverter), PrelBookingType.Unknown)]
public enum PrelBookingType
{
    [EnumMember(Value = "unknown")]
    Unknown,

    [EnumMember(Value = "GROUP_BY_VAT_CATEGORY")]
    GroupByVatCategory,

    [EnumMember(Value = "BUILT_IN")]
    BuiltIn
}
