namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.ApproverDTO;

/// <summary>
/// Adds no members; it carries only what BaseEntity defines.
/// </summary>
public class Approver : BaseEntity;
