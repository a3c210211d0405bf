/*
 * Keeps a fixed registry of integration parts, each with a key, an interval, a category and an
 * optional required feature. Each static instance adds itself to a shared list when it is
 * constructed. Find looks a part up by key, and All exposes the list read-only. The properties
 * carry JSON names, so parts serialize with lowercase field names.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;

namespace Elbetra.Shared.Integrations;

/// <summary>
/// Holds the values of all implemented integration parts
/// </summary>
public class IntegrationPart
{
	/// <summary>
	/// Declared before the part properties because static initializers run in textual order; the
	/// constructor's Add would otherwise hit a null list.
	/// </summary>
	private static List<IntegrationPart> IntegrationsParts { get; } = [];
	/// <summary>
	/// Matches keys with exact, case-sensitive string equality and returns the first match; an
	/// unknown key throws NotSupportedException instead of returning null.
	/// </summary>
	public static IntegrationPart Find(string key) => IntegrationsParts.Find(i => i.Key.Equals(key)) ?? throw new NotSupportedException($"Identifier '{key}' not supported");
	/// <summary>
	/// The wrapper reflects the live list, in registration order, but callers cannot add or remove
	/// parts.
	/// </summary>
	public static ReadOnlyCollection<IntegrationPart> All() => IntegrationsParts.AsReadOnly();

	/// <summary>
	/// Parts without a fourth argument have a null RequiredFeature.
	/// </summary>
	public static IntegrationPart ImportCurrencies { get; } = new("IMPORT_CURRENCIES", 40, IntegrationPartCategory.Import);
	public static IntegrationPart ImportAccounts { get; } = new("IMPORT_ACCOUNTS", 40, IntegrationPartCategory.Import);
	public static IntegrationPart ImportSuppliers { get; } = new("IMPORT_SUPPLIERS", 45, IntegrationPartCategory.Import);
	public static IntegrationPart ImportVatCodes { get; } = new("IMPORT_VAT_CODES", 45, IntegrationPartCategory.Import, IntegrationFeature.VatCode);
	public static IntegrationPart ImportDeferralCodes { get; } = new("IMPORT_DEFERRAL_CODES", 50, IntegrationPartCategory.Import, IntegrationFeature.DeferralCode);
	public static IntegrationPart ImportDimensions { get; } = new("IMPORT_DIMENSIONS", 50, IntegrationPartCategory.Import);
	public static IntegrationPart ImportProjects { get; } = new("IMPORT_PROJECTS", 55, IntegrationPartCategory.Import, IntegrationFeature.Project);
	public static IntegrationPart ImportPeriods { get; } = new("IMPORT_PERIODS", 55, IntegrationPartCategory.Import, IntegrationFeature.Period);
	public static IntegrationPart ImportPurchaseOrders { get; } = new("IMPORT_PURCHASE_ORDERS", 20, IntegrationPartCategory.Import, IntegrationFeature.PurchaseOrder);
	public static IntegrationPart ImportInvoices { get; } = new("IMPORT_INVOICES", 10, IntegrationPartCategory.Import);
	public static IntegrationPart ImportInvoiceHistory { get; } = new("IMPORT_INVOICE_HISTORY", 10, IntegrationPartCategory.InvoiceHistoryImport);
	public static IntegrationPart ImportInventory { get; } = new("IMPORT_INVENTORY", 55, IntegrationPartCategory.Import, IntegrationFeature.Inventory);
	public static IntegrationPart ImportUnitOfMeasure { get; } = new("IMPORT_UNIT_OF_MEASURE", 40, IntegrationPartCategory.Import, IntegrationFeature.UnitOfMeasure);
	public static IntegrationPart ExportPrelInvoices { get; } = new("EXPORT_PREL_INVOICES", 10, IntegrationPartCategory.Export, IntegrationFeature.PreBooking);
	public static IntegrationPart ExportDefInvoices { get; } = new("EXPORT_DEF_INVOICES", 10, IntegrationPartCategory.Export);
	public static IntegrationPart CheckPrelStatus { get; } = new("CHECK_PREL_STATUS", 20, IntegrationPartCategory.CheckStatus, IntegrationFeature.PreBooking);
	public static IntegrationPart CheckDefStatus { get; } = new("CHECK_DEF_STATUS", 20, IntegrationPartCategory.CheckStatus);
	public static IntegrationPart CheckPaidStatus { get; } = new("CHECK_PAID_STATUS", 20, IntegrationPartCategory.CheckStatus);
	/// <summary>
	/// Derived from ImportProjects, which is initialized earlier in textual order: 55 * 2 + 5 gives
	/// 115.
	/// </summary>
	public static IntegrationPart ProjectData { get; } = new("PROJECT_DATA", ImportProjects.Interval * 2 + 5, IntegrationPartCategory.Import, IntegrationFeature.Project);
	public static IntegrationPart UploadDocuments { get; } = new("UPLOAD_DOCUMENTS", 10, IntegrationPartCategory.Import, IntegrationFeature.PurchaseOrder);

	[JsonProperty("key")]
	public string Key { get; set; }
	[JsonProperty("interval")]
	public int Interval { get; set; }
	[JsonProperty("category")]
	public IntegrationPartCategory Category { get; set; }

	[JsonProperty("requiredFeature")]
	public IntegrationFeature? RequiredFeature { get; set; }

	/// <summary>
	/// Private, so new parts come only from this class's statics; every construction appends to the
	/// registry, even for a duplicate key.
	/// </summary>
	private IntegrationPart(string key, int interval, IntegrationPartCategory category, IntegrationFeature? requiredFeature = null)
	{
		Key = key;
		Interval = interval;
		Category = category;
		RequiredFeature = requiredFeature;
		IntegrationsParts.Add(this);
	}
}
