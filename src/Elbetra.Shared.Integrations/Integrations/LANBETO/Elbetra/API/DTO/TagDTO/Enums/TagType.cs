/*
 * Tag types named in upper case directly, without EnumMember attributes.
 */
namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.TagDTO.Enums;

public enum TagType
{
    SUPPLIER,
    ORGANIZATION,
    INVOICE
}
