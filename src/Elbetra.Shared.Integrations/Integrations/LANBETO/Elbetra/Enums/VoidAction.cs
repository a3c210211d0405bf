/*
 * Three actions with no EnumMember names; Reverse is value 0.
 */
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;

public enum VoidAction
{
    Reverse,
    Void,
    Delete
}
