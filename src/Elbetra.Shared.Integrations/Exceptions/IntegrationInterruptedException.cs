/*
 * Defines an exception that ends an integration run and carries a JobStatus, Error by default,
 * along with static guard helpers that throw it when a condition holds, an object is null, or a
 * string is null or empty.
 */
using System.Diagnostics.CodeAnalysis;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.IntegrationConfigurationDTO;

namespace Elbetra.Shared.Integrations.Exceptions;

public class IntegrationInterruptedException : Exception
{
    public IntegrationInterruptedException(string message, JobStatus status = JobStatus.Error)
        : base(message)
        => Status = status;

    public JobStatus Status { get; }

    public static void ThrowIf(bool condition, string message, JobStatus status = JobStatus.Error)
    {
        if (condition)
            throw new IntegrationInterruptedException(message, status);
    }

    /// <summary>
    /// [NotNull] tells nullable analysis that obj is non-null once this returns normally, so
    /// callers can use it without another check; the string guard below works the same way.
    /// </summary>
    public static void ThrowIfNull([NotNull] object? obj, string message, JobStatus status = JobStatus.Error)
    {
        if (obj == null)
            throw new IntegrationInterruptedException(message, status);
    }

    public static void ThrowIfNullOrEmpty([NotNull] string? str, string message, JobStatus status = JobStatus.Error)
    {
        if (string.IsNullOrEmpty(str))
            throw new IntegrationInterruptedException(message, status);
    }
}
