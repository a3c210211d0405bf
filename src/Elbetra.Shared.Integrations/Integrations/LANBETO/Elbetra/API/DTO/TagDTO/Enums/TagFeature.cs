/*
 * Tag features, such as skipping workflow or blocking payment, each with an upper-case EnumMember
 * name. The JsonConverter attribute passes TagFeature.Unknown to SafeEnumConverter; Unknown is
 * also value 0.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Elbetra.Shared.Util.Converters;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.TagDTO.Enums;

[JsonConverter(typeof(SafeEnumConverter), TagFeature.Unknown)]
public enum TagFeature
{
    [EnumMember(Value = "UNKNOWN")]
    Unknown,

    [EnumMember(Value = "SKIP_WORKFLOW")]
    SkipWorkflow,

    [EnumMember(Value = "ON_HOLD")] OnHold,

    [EnumMember(Value = "CLASSIFIED")] Classified,

    [EnumMember(Value = "SKIP_DEF_BOOKING")]
    SkipDefBooking,

    [EnumMember(Value = "BLOCK_PAYMENT")]
    BlockPayment,

    [EnumMember(Value = "SKIP_DUPLICATE_VALIDATION")]
    SkipDuplicateValidation,

    [EnumMember(Value = "MANUAL_PAYMENT")]
    ManualPayment
}
