/*
 * Two notification enums, a processing status and a type, both serialized through upper-case
 * EnumMember names and numbered in declaration order.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.NotificationDTO.Enums;

public enum NotificationStatus
{
    [EnumMember(Value = "PENDING")] Pending,
    [EnumMember(Value = "COMPLETED")] Completed,
    [EnumMember(Value = "ERROR")] Error
}

/// <summary>
/// Notification kinds; JobSuccess, declared first, is the default value.
/// </summary>
public enum NotificationType
{
    [EnumMember(Value = "JOB_SUCCESS")] JobSuccess,
    [EnumMember(Value = "JOB_FAILED")] JobFailed,
    [EnumMember(Value = "WORKFLOW")] Workflow,
    [EnumMember(Value = "SERVER_UPDATED")] ServerUpdated,
    [EnumMember(Value = "USER")] User,
    [EnumMember(Value = "DOWNLOAD")] Download
}
