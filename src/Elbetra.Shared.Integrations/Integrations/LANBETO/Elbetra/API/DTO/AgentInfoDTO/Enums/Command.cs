/*
 * Agent commands, serialized as STOP and EXPORT_LOGS through EnumMember.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AgentInfoDTO.Enums;

public enum Command
{
    [EnumMember(Value = "STOP")] Stop,

    [EnumMember(Value = "EXPORT_LOGS")] ExportLogs
}
