/*
 * Customer-level permissions; SafeEnumConverter receives CustomerPermission.None, which is also
 * value 0 and so the default.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Elbetra.Shared.Util.Converters;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Permissions;

[JsonConverter(typeof(SafeEnumConverter), CustomerPermission.None)]
public enum CustomerPermission
{
    [EnumMember(Value = "NONE")]         None,
    [EnumMember(Value = "ORGANIZATION")] Organization,
    [EnumMember(Value = "PERMISSION")]   Permission,
    [EnumMember(Value = "SETTING")]      Setting
}
