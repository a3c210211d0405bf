/*
 * Receipt types following the same stages on the Prel and Def sides, initiated, check and done,
 * each with an EnumMember wire name. PrelRegInit and DefRegInit are written PREL_REG_INITIATED and
 * DEF_REG_INITIATED.
 */
using System.Runtime.Serialization;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;

public enum ReceiptType
{
    [EnumMember(Value = "PREL_REG_INITIATED")]
    PrelRegInit,

    [EnumMember(Value = "CHECK_PREL_REG")]
    CheckPrelReg,

    [EnumMember(Value = "PREL_REG")] PrelReg,

    [EnumMember(Value = "DEF_REG_INITIATED")]
    DefRegInit,
    [EnumMember(Value = "CHECK_DEF_REG")] CheckDefReg,
    [EnumMember(Value = "DEF_REG")]       DefReg,
    [EnumMember(Value = "PAID")]          Paid,
    [EnumMember(Value = "DELETE")]        Delete,

    /// <summary>
    /// Error members mirror the check and registration steps and Delete, and come after all success
    /// members.
    /// </summary>
    [EnumMember(Value = "ERROR_CHECK_PREL_REG")]
    ErrorCheckPrelReg,

    [EnumMember(Value = "ERROR_PREL_REG")]
    ErrorPrelReg,

    [EnumMember(Value = "ERROR_CHECK_DEF_REG")]
    ErrorCheckDefReg,

    [EnumMember(Value = "ERROR_DEF_REG")]
    ErrorDefReg,

    [EnumMember(Value = "ERROR_DELETE")] ErrorDelete
}
