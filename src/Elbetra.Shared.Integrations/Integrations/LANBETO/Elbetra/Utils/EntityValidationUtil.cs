using Elbetra.Shared.Util.Extensions;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.SupplierDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.InventoryDTO;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Utils;

/// <summary>
/// Utility class for entity validation in Elbetra.
/// </summary>
public static class EntityValidationUtil
{
    /// <summary>
    /// Validates a Elbetra account entity.
    /// </summary>
    /// <param name="account">The account to validate.</param>
    /// <returns>True if the account is valid; otherwise, false.</returns>
    public static bool Validate(Account account)
    {
        // Short-circuit && stops at the first blank field, so later properties are not read once
        // one fails. A null account is not handled here and must be excluded by the caller.
        return account.Number.IsNotBlank() &&
               account.Name.IsNotBlank() &&
               account.ExternalId.IsNotBlank();
    }

    /// <summary>
    /// Validates a Elbetra supplier entity.
    /// </summary>
    /// <param name="supplier">The supplier to validate.</param>
    /// <returns>True if the supplier is valid; otherwise, false.</returns>
    public static bool Validate(Supplier supplier)
    {
        // Same three-field rule as accounts; a supplier missing any one of number, name or
        // external reference is rejected.
        return supplier.Number.IsNotBlank() &&
               supplier.Name.IsNotBlank() &&
               supplier.ExternalId.IsNotBlank();
    }

    /// <summary>
    /// Validates a Elbetra inventory item entity.
    /// </summary>
    /// <param name="inventory">The inventory item to validate.</param>
    /// <returns>True if the inventory item is valid; otherwise, false.</returns>
    public static bool Validate(Inventory inventory)
    {
        // Inventory items carry a description instead of a name, so that field stands in for the
        // name check.
        return inventory.Number.IsNotBlank() &&
               inventory.Description.IsNotBlank() &&
               inventory.ExternalId.IsNotBlank();
    }
}
