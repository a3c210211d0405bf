/*
 * Kinds of accounting register, each with an upper-case wire name through EnumMember; numeric
 * values follow declaration order, so inserting a member shifts every later one.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO.Enums;

public enum AccountingRegisterType
{
    [EnumMember(Value = "ACCOUNT")] Account,

    [EnumMember(Value = "DIMENSION")] Dimension,

    [EnumMember(Value = "PROJECT")] Project,

    [EnumMember(Value = "PROJECT_TASK")] ProjectTask,

    [EnumMember(Value = "VAT_CODE")] VatCode,

    [EnumMember(Value = "DEFERRAL_CODE")] DeferralCode,

    [EnumMember(Value = "SUPPLIER")] Supplier,
}
