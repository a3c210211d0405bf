/*
 * Contract for types that expose their tags as a List<Tag>.
 */
using System.Collections.Generic;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.TagDTO;

public interface ITagHolder
{
    List<Tag> Tags { get; }
}
