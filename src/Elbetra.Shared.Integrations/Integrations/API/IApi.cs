/*
 * Contract holding an integration configuration, which NotNull lets readers treat as non-null,
 * plus an asynchronous LoadDefaults step.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;

namespace Elbetra.Shared.Integrations.Integrations.API;

public interface IApi
{
    [NotNull]
    IntegrationConfiguration? IntegrationConfig { get; set; }

    Task LoadDefaults();
}
