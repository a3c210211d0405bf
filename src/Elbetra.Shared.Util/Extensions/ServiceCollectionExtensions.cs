/*
 * Nothing is added to services; the call only runs StronglyTypedEnumLoader.Load.
 */
using Microsoft.Extensions.DependencyInjection;
using Elbetra.Shared.Util.Attributes.StronglyTypedEnum;

namespace Elbetra.Shared.Util.Extensions;

public static class ServiceCollectionExtensions
{
	public static void AddStronglyTypedEnums(this IServiceCollection services) => StronglyTypedEnumLoader.Load();
}
