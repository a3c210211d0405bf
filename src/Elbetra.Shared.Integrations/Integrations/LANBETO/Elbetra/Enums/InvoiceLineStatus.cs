/*
 * Invoice line states with EnumMember names; the TypeConverter attribute routes
 * TypeDescriptor-based conversions of this enum through EnumTypeConverter<InvoiceLineStatus>.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Elbetra.Shared.Util.Converters;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;

[TypeConverter(typeof(EnumTypeConverter<InvoiceLineStatus>))]
public enum InvoiceLineStatus
{
    [EnumMember(Value = "NEW")] New,
    [EnumMember(Value = "APPROVAL")] Approval,
    [EnumMember(Value = "REVIEW")] Review,
    [EnumMember(Value = "APPROVED")] Approved,
    [EnumMember(Value = "DENIED")] Denied
}
