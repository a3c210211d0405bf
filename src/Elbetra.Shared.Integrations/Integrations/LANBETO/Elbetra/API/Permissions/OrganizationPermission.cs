/*
 * Organization-level permissions, grouped roughly into invoice, attachment, approval, user and
 * workflow rights, each with an EnumMember wire name. The JsonConverter attribute gives
 * SafeEnumConverter OrganizationPermission.None, which is also value 0.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Elbetra.Shared.Util.Converters;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Permissions;

[JsonConverter(typeof(SafeEnumConverter), OrganizationPermission.None)]
public enum OrganizationPermission
{
    [EnumMember(Value = "NONE")] None,
    [EnumMember(Value = "ELEVATED")] Elevated,

    /// <summary>
    /// Invoice rights are split by action, and the invoice block is interleaved with Setting and
    /// Registry, so numbering follows declaration order, not grouping.
    /// </summary>
    [EnumMember(Value = "INVOICE_DELETE")] InvoiceDelete,

    [EnumMember(Value = "INVOICE_MANAGE")] InvoiceManage,

    [EnumMember(Value = "SETTING")] Setting,
    [EnumMember(Value = "REGISTRY")] Registry,

    [EnumMember(Value = "INVOICE_EDIT_MY_LINES")]
    InvoiceEditMyLines,

    [EnumMember(Value = "INVOICE_EXTENDED_SEARCH")]
    InvoiceExtendedSearch,

    [EnumMember(Value = "INVOICE_CHANGE_ORGANIZATION")]
    InvoiceChangeOrganization,

    [EnumMember(Value = "INVOICE_CREATE")] InvoiceCreate,

    [EnumMember(Value = "INVOICE_CREATE_LINE")]
    InvoiceCreateLine,

    [EnumMember(Value = "INVOICE_EDIT_HEADER")]
    InvoiceEditHeader,

    [EnumMember(Value = "INVOICE_CLASSIFIED")]
    InvoiceClassified,

    [EnumMember(Value = "ATTACHMENT_MANAGE")]
    AttachmentManage,

    [EnumMember(Value = "INVOICE_APPROVE_BULK")]
    InvoiceApproveBulk,

    [EnumMember(Value = "APPROVAL")] Approval,
    [EnumMember(Value = "USER")] User,

    /// <summary>
    /// The four workflow permissions sit last; members appended after them keep existing numeric
    /// values stable.
    /// </summary>
    [EnumMember(Value = "WORKFLOW")] Workflow,
    [EnumMember(Value = "WORKFLOW_IMPORT")] WorkflowImport,
    [EnumMember(Value = "WORKFLOW_APPROVAL")] WorkflowApproval,
    [EnumMember(Value = "WORKFLOW_REVIEW")] WorkflowReview
}
