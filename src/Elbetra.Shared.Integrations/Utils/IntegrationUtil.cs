using Microsoft.Extensions.DependencyInjection;
using Elbetra.Shared.Integrations.Integrations.API;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.Client;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.OrganizationDTO;
using Elbetra.Shared.Util.Extensions;

namespace Elbetra.Shared.Integrations.Utils;

public static class IntegrationUtil
{
	/// <summary>
	/// Get the API pr. org for most recently used ERP system.
	/// </summary>
	/// <param name="client">Elbetra client</param>
	/// <param name="provider">Service Provider</param>
	/// <param name="organizationNumber">Organization number</param>
	public static async Task<IErpApi> GetOrgErpApi(ElbetraClient client, IServiceProvider provider, string organizationNumber)
	{
		var org = await client.GetOrganization(organizationNumber);
		return await GetOrgErpApi(client, provider, org);
	}

	/// <summary>
	/// Get the API pr. org for most recently used ERP system.
	/// </summary>
	public static async Task<IErpApi> GetOrgErpApi(ElbetraClient client, IServiceProvider provider, Organization organization)
	{
		// The organisation's ERP setting picks the integration; Integration.Find decides what
		// happens with an unknown value.
		var integration = Integration.Find(organization.Settings.Erp);
		return await GetApi<IErpApi>(integration, client, provider, organization);
	}

	/// <summary>
	/// Get an implementation pr. org for the given integration.
	/// </summary>
	/// <param name="integration">The integration and the API to create</param>
	/// <param name="client">Elbetra client</param>
	/// <param name="provider">Service Provider</param>
	/// <param name="organizationNumber">Elbetra organization no.</param>
	/// <typeparam name="T">Type of the API</typeparam>
	public static async Task<T> GetApi<T>(Integration integration, ElbetraClient client, IServiceProvider provider, string organizationNumber) where T : IApi
	{
		var org = await client.GetOrganization(organizationNumber);
		return await GetApi<T>(integration, client, provider, org);
	}

	/// <summary>
	/// Get an implementation pr. org for the given integration.
	/// </summary>
	/// <param name="integration">The integration and the API to create</param>
	/// <param name="client">Elbetra client</param>
	/// <param name="provider">Service Provider</param>
	/// <param name="organization">Elbetra organization</param>
	/// <typeparam name="T">Type of the API</typeparam>
	public static async Task<T> GetApi<T>(Integration integration, ElbetraClient client, IServiceProvider provider, Organization organization) where T : IApi
	{
		// The cast throws InvalidCastException if the integration's API type does not implement T.
		var api = (T)ActivatorUtilities.CreateInstance(provider, integration.GetApiType());
		// A token is fetched only for OAuth APIs, before the configuration, because LoadDefaults
		// may call the remote system.
		if (api is IOAuthApi tokenApi) tokenApi.Token = await client.GetToken(organization.ExternalId, integration.Name);
		
		// Only the first matching configuration is used when the organisation has several for this
		// integration.
		var ics = await client.GetIntegrationConfigByOrganization(organization.OrganizationNumber, $"integration:{integration.GetStringName()}");
		if (!ics.TryGetFirst(out var ic)) throw new Exception($"Could not find integration config for: {integration.GetStringName()}");

		api.IntegrationConfig = ic;
		await api.LoadDefaults();

		return api;
	}
}
