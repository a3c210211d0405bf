/*
 * Comparison operations with EnumMember names; NotExists is written NOT_EXISTS and Eq as EQ.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;

public enum Operation
{
    [EnumMember(Value = "EQ")]     Eq,
    [EnumMember(Value = "EXISTS")] Exists,

    [EnumMember(Value = "NOT_EXISTS")]
    NotExists,
    [EnumMember(Value = "SOME")]   Some
}
