/*
 * Feature flags with lower-case wire names; the JsonConverter attribute hands Feature.Unknown to
 * SafeEnumConverter as its constructor argument.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Elbetra.Shared.Util.Converters;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.FeatureFlagDTO;

[JsonConverter(typeof(SafeEnumConverter), Feature.Unknown)]
public enum Feature
{
    [EnumMember(Value = "unknown")] Unknown,
    [EnumMember(Value = "integrations")] Integrations,
    [EnumMember(Value = "tisa")] Tisa
}
