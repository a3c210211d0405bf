/*
 * Maps projects, project tasks and project-manager links from JSON. Project and ProjectTask share
 * ExternalEntity fields plus code, name, status and a date range. A task nests its whole parent
 * Project. ProjectManager ties a user email to a project only through a code string.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ProjectDTO;

public class Project : ExternalEntity
{
    [JsonProperty("code")]
    public string? Code { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    /// <summary>
    /// Nullable, so a missing status stays null rather than taking the enum's default value.
    /// </summary>
    [JsonProperty("status")]
    public ProjectStatus? Status { get; set; }

    [JsonProperty("startDate")]
    public DateTime? StartDate { get; set; }

    [JsonProperty("endDate")]
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// Manager details are held here as flat strings, apart from the ProjectManager record.
    /// </summary>
    [JsonProperty("projectManagerEmail")]
    public string? ProjectManagerEmail { get; set; }

    [JsonProperty("projectManagerName")]
    public string? ProjectManagerName { get; set; }
}

/// <summary>
/// Does not derive from ExternalEntity, so it declares its own externalId. Its link to a project is
/// the ProjectCode string, which matches Project.Code.
/// </summary>
public class ProjectManager
{
    [JsonProperty("externalId")]
    public string? ExternalId { get; set; }

    [JsonProperty("projectCode")]
    public string? ProjectCode { get; set; }

    [JsonProperty("userEmail")]
    public string? UserEmail { get; set; }
}

public class ProjectTask : ExternalEntity
{
    [JsonProperty("code")]
    public string? Code { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("status")]
    public ProjectStatus? Status { get; set; }

    [JsonProperty("startDate")]
    public DateTime? StartDate { get; set; }

    [JsonProperty("endDate")]
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// NotNull only tells the compiler that reads are non-null and does not stop a null being
    /// stored.
    /// </summary>
    [JsonProperty("project")]
    public Project? Project { [return: NotNull] get; set; }
}
