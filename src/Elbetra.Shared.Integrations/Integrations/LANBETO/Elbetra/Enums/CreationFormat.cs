/*
 * Creation formats with EnumMember names; EInvoice is written as E_INVOICE and AutoScan as
 * AUTO_SCAN.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;

public enum CreationFormat
{
    [EnumMember(Value = "E_INVOICE")] EInvoice,
    [EnumMember(Value = "PDF")]       Pdf,

    [EnumMember(Value = "PAPER")]     Paper,
    [EnumMember(Value = "AUTO_SCAN")] AutoScan,
    [EnumMember(Value = "SCAN")]      Scan
}
