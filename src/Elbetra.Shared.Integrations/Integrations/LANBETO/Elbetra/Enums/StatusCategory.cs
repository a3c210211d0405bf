/*
 * Status groupings around approval, plus Error and Excluded, with EnumMember names; PreApproval is
 * value 0.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;

public enum StatusCategory
{
    [EnumMember(Value = "PRE_APPROVAL")]
    PreApproval,
    [EnumMember(Value = "APPROVAL")]
    Approval,

    [EnumMember(Value = "APPROVAL_REVIEW")]
    ApprovalReview,
    [EnumMember(Value = "POST_APPROVAL")]
    PostApproval,
    [EnumMember(Value = "ERROR")]
    Error,
    [EnumMember(Value = "EXCLUDED")]
    Excluded
}
