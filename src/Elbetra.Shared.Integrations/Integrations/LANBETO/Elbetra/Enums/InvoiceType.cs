/*
 * Credit or debit; Credit is value 0 and so the default.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;

public enum InvoiceType
{
    [EnumMember(Value = "CREDIT")] Credit,

    [EnumMember(Value = "DEBIT")] Debit
}
