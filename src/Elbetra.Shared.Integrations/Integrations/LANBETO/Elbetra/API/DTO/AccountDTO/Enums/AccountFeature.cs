/*
 * Account features, serialized through EnumMember as ACCOUNTING and DEFERRAL.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO.Enums;

public enum AccountFeature
{
    [EnumMember(Value = "ACCOUNTING")] Accounting,
    [EnumMember(Value = "DEFERRAL")] Deferral
}
