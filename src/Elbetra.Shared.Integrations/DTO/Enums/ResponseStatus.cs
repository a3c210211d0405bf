/*
 * Three outcome values; Success is value 0, so it is also the default.
 */
namespace Elbetra.Shared.Integrations.DTO.Enums;

public enum ResponseStatus
{
    Success,
    Failed,
    AlreadyRunning
}
