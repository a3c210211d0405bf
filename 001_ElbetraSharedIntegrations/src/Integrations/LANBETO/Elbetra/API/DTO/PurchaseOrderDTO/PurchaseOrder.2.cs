using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.PurchaseOrderDTO;

/// <summary>
/// Closed is the zero value, so an unset OrderStatus reads as closed.
/// </summary>
public enum OrderStatus
{
    [EnumMember(Value = "CLOSED")] Closed,
    [EnumMember(Value = "OPEN")] Open
}

/// <summary>
/// Passing this to GetPurchaseReceipts is optional, and null selects no mode.
/// </summary>
public enum PurchaseReceiptMode
{
    [EnumMember(Value = "STANDARD")] Standard,
    [EnumMember(Value = "RETURN")] Return,
    [EnumMember(Value = "TRANSFER")] Transfer
}

/// <summary>
/// Values travel as upper-case text in JSON.
/// </summary>
public enum PurchaseReceiptType
{
    [EnumMember(Value = "RECEIPT")] Receipt,
    [EnumMember(Value = "ORDER")] Order
}
