/*
 * Reports whether any of a holder's tags lists the given feature; a holder with no tags gives
 * false.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.TagDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.TagDTO.Enums;

namespace Elbetra.Shared.Integrations.Extensions;

public static class TagHolderExtensions
{

    public static bool HasTagFeature(this ITagHolder holder, TagFeature feature)
        => holder.Tags.Any(tag => tag.Features.Contains(feature));
}
