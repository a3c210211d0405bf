/*
 * Outcomes of an integration job, serialized through EnumMember names such as
 * FINISHED_WITH_ERRORS; Success is value 0.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;

public enum JobStatus
{
    [EnumMember(Value = "SUCCESS")] Success,

    [EnumMember(Value = "SKIPPED")] Skipped,

    [EnumMember(Value = "WAITING")] Waiting,

    [EnumMember(Value = "FINISHED_WITH_ERRORS")]
    FinishedWithErrors,

    [EnumMember(Value = "ERROR")] Error
}
