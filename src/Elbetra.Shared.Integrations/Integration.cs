/*
 * Defines a fixed registry of accounting, invoice-history and contract integrations as static
 * Integration instances. Each instance carries display data, serialized capability lists (parts,
 * features, opt-in features, invoice import options) and the simple class names of an integration
 * type and an API type. The protected constructor validates its arguments and appends each
 * instance to a shared static list, so the static properties fill the registry when the class is
 * first initialized. Find resolves an entry by IntegrationName or by string, and All exposes the
 * list read-only. GetIntegrationType and GetApiType turn the stored class names into runtime Types
 * by scanning the loaded assemblies.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra;
using Elbetra.Shared.Util.Attributes.StronglyTypedEnum;
using Elbetra.Shared.Util.Extensions;
using static Elbetra.Shared.Integrations.IntegrationPart;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;
using Elbetra.Shared.Integrations.Integrations.Other.InvoiceHistory;
using static Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration.IntegrationFeature;
using static Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration.IntegrationName;

namespace Elbetra.Shared.Integrations;

[StronglyTypedEnum]
public class Integration {
    /// <summary>
    /// Prefix for every logo URL below; being protected, subclasses can build their logo paths from
    /// it as well.
    /// </summary>
    protected const string AzureLogosUrl = "https://logos.example/logos";

    /// <summary>
    /// Key that Find matches on; nothing rejects two instances with the same Name, and in that case
    /// Find returns whichever was registered first.
    /// </summary>
    [JsonProperty("name")] public IntegrationName Name { get; }
    /// <summary>
    /// Not unique: VismaAdmin and VismaAdminAbacus both use "Visma Administration", so code must
    /// tell entries apart by Name, never by DisplayName.
    /// </summary>
    [JsonProperty("displayName")] public string DisplayName { get; }
    [JsonProperty("logoUrl")] public string LogoUrl { get; }
    /// <summary>
    /// Null when there is no dark-theme variant; among the instances here only Fortnox sets one.
    /// </summary>
    [JsonProperty("logoUrlDark")] public string? LogoUrlDark { get; }
    [JsonProperty("active")] public bool Active { get; }
    /// <summary>
    /// True only for VismaAdmin among the instances declared here.
    /// </summary>
    [JsonProperty("onPrem")] public bool OnPrem { get; }
    [JsonProperty("integrationType")] public IntegrationType IntegrationType { get; }
    /// <summary>
    /// Simple class name resolved by GetIntegrationType; private and JSON-ignored, so it is
    /// reachable only through that method, and null (as for Winassist) makes that lookup return
    /// null.
    /// </summary>
    [JsonIgnore] private string? Type { get; }
    /// <summary>
    /// Simple class name resolved by GetApiType, with the same visibility and null behaviour as
    /// Type.
    /// </summary>
    [JsonIgnore] private string? ApiType { get; }
    /// <summary>
    /// Every instance here passes a list, possibly empty, so this is non-null for all of them.
    /// </summary>
    [JsonProperty("scope")] public List<string> Scope { get; }
    /// <summary>
    /// The constructor rejects an empty list, so every registered integration has at least one
    /// part.
    /// </summary>
    [JsonProperty("parts")] public List<IntegrationPart> Parts { get; }
    /// <summary>
    /// Private, yet still serialized, because Newtonsoft.Json includes private members that carry
    /// JsonProperty; C# callers cannot read it, but JSON consumers see it.
    /// </summary>
    [JsonProperty("features")] private List<IntegrationFeature>? Features { get; }
    [JsonProperty("optInFeatures")] private List<IntegrationFeature>? OptInFeatures { get; }
    [JsonProperty("invoiceImportOptions")] private List<IntegrationImportType>? InvoiceImportOptions { get; }
    /// <summary>
    /// Must stay declared above the static instances: static initializers run in textual order and
    /// each constructor calls Integrations.Add, so declaring this later would leave the list null
    /// when the first instance is built and make type initialization fail.
    /// </summary>
    private static List<Integration> Integrations { get; } = [];

    // ReSharper disable InconsistentNaming
    public static Integration EAccounting { get; } = new(
        IntegrationName.Eaccounting,
        "Spiris",
        $"{AzureLogosUrl}/logo-spiris.svg",
        null,
        true,
        false,
        IntegrationType.Unspecified,
        "EAccountingIntegration",
        "EAccountingApi",
        [
            "ea:api",
            "offline_access",
            "ea:accounting",
            "ea:purchase",
            "ea:sales_readonly"
        ],
        [
            ImportCurrencies,
            ImportAccounts,
            ImportSuppliers,
            ImportProjects,
            ImportInvoices,
            ImportDimensions,
            ImportVatCodes,
            ExportDefInvoices,
            CheckPaidStatus
        ],
        [
            DeferralDialog,
            SupplierForceCurrency,
            InvoiceDateForceBookingDate,
            SupplierEdit,
            SupplierDimensionEdit,
            AccountEdit,
            ProjectEdit,
            DimensionEdit,
            IntegrationFeature.ImportInvoiceHistory,
            PaymentTerms,
            EditProjectManager
        ],
        [Project, VatCode, ImportInvoice],
        [IntegrationImportType.NoImport, IntegrationImportType.AutoInvoice, IntegrationImportType.Erp]
    );

    /// <summary>
    /// Passes an empty scope list and has the longest parts list, sixteen entries, including
    /// CheckPrelStatus, which no other instance here declares.
    /// </summary>
    public static Integration VismaNet { get; } = new(
        IntegrationName.VismaNet,
        "Visma Financials",
        $"{AzureLogosUrl}/logo-visma-financials.svg",
        null,
        true,
        false,
        IntegrationType.Unspecified,
        "VismaNetIntegration",
        "VismaNetApi",
        [],
        [
            ImportCurrencies,
            ImportAccounts,
            ImportSuppliers,
            ImportProjects,
            ImportDimensions,
            ImportVatCodes,
            ImportDeferralCodes,
            ImportPeriods,
            ImportPurchaseOrders,
            ImportInventory,
            ImportUnitOfMeasure,
            ExportPrelInvoices,
            ExportDefInvoices,
            CheckPaidStatus,
            CheckDefStatus,
            CheckPrelStatus
        ],
        [
            DeferralCode,
            Period,
            VoidInvoice,
            VatCode,
            SupplierEdit,
            AccountEdit,
            DimensionEdit,
            SupplierClass,
            SupplierLocation,
            NegativeHeaderAmounts,
            PaymentTerms
        ],
        [
            PreBooking,
            Project,
            ProjectTask,
            PurchaseOrder,
            AccountingCombination,
            UpdateAmountsPostBooking,
            Inventory,
            UnitOfMeasure
        ],
        [IntegrationImportType.NoImport, IntegrationImportType.AutoInvoice]
    );

    /// <summary>
    /// The only entry with a dark logo; both of its logos sit in a fortnox subfolder under the
    /// shared prefix.
    /// </summary>
    public static Integration Fortnox { get; } = new(
        IntegrationName.Fortnox,
        "Fortnox",
        $"{AzureLogosUrl}/fortnox/logo-fortnox.svg",
        $"{AzureLogosUrl}/fortnox/logo-fortnox-white.svg",
        true,
        false,
        IntegrationType.Unspecified,
        "FortnoxIntegration",
        "FortnoxApi",
        [
            "bookkeeping",
            "currency",
            "supplier",
            "project",
            "costcenter",
            "settings",
            "supplierinvoice",
            "connectfile",
            "inbox",
            "companyinformation"
        ],
        [
            ImportCurrencies,
            ImportAccounts,
            ImportSuppliers,
            ImportProjects,
            ImportDimensions,
            ExportDefInvoices,
            CheckPaidStatus,
            CheckDefStatus
        ],
        [
            SupplierEdit,
            SupplierDimensionEdit,
            ProjectEdit,
            ImportInvoice,
            VoidInvoice,
            DeferralDialog,
            InvoiceDateForceBookingDate,
            NegativeHeaderAmounts,
            IntegrationFeature.ImportInvoiceHistory,
            PaymentTerms,
            EditProjectManager
        ],
        [Project],
        [IntegrationImportType.NoImport, IntegrationImportType.AutoInvoice]
    );

    /// <summary>
    /// The only on-premises entry, flagged by the sixth argument; otherwise it mirrors
    /// VismaAdminAbacus in display name and logo.
    /// </summary>
    public static Integration VismaAdmin { get; } = new(
        IntegrationName.VismaAdmin,
        "Visma Administration",
        $"{AzureLogosUrl}/logo-visma-administration.svg",
        null,
        true,
        true,
        IntegrationType.Unspecified,
        "VismaAdminIntegration",
        "VismaAdminApi",
        [],
        [
            ImportAccounts,
            ImportCurrencies,
            ImportProjects,
            ImportDimensions,
            ImportSuppliers,
            ExportPrelInvoices,
            ExportDefInvoices,
            CheckPaidStatus
        ],
        [
            Period,
            DeferralDialog,
            InvoiceDateForceBookingDate
        ],
        [
            Project,
            PreBooking
        ],
        [IntegrationImportType.NoImport, IntegrationImportType.AutoInvoice]
    );

    /// <summary>
    /// Differs from VismaAdmin by OnPrem being false, the extra ImportVatCodes and ImportPeriods
    /// parts, and the VoidInvoice and PaymentTerms features.
    /// </summary>
    public static Integration VismaAdminAbacus { get; } = new(
        IntegrationName.VismaAdminAbacus,
        "Visma Administration",
        $"{AzureLogosUrl}/logo-visma-administration.svg",
        null,
        true,
        false,
        IntegrationType.Unspecified,
        "VismaAdminAbacusIntegration",
        "VismaAdminAbacusApi",
        [],
        [
            ImportAccounts,
            ImportCurrencies,
            ImportProjects,
            ImportDimensions,
            ImportSuppliers,
            ImportVatCodes,
            ImportPeriods,
            ExportPrelInvoices,
            ExportDefInvoices,
            CheckPaidStatus
        ],
        [
            Period,
            DeferralDialog,
            VoidInvoice,
            InvoiceDateForceBookingDate,
            PaymentTerms
        ],
        [
            Project,
            PreBooking
        ],
        [IntegrationImportType.NoImport, IntegrationImportType.AutoInvoice]
    );

    /// <summary>
    /// Passes null as the integration type name, so GetIntegrationType yields null here while
    /// GetApiType can still resolve "WinassistApi".
    /// </summary>
    public static Integration Winassist { get; } = new(
        IntegrationName.Winassist,
        "Winassist",
        $"{AzureLogosUrl}/logo-winassist.png",
        null,
        true,
        false,
        IntegrationType.Unspecified,
        null,
        "WinassistApi",
        [],
        [
            ImportAccounts,
            ImportCurrencies,
            ImportDimensions,
            ImportSuppliers,
            ExportDefInvoices
        ],
        [
            DeferralDialog,
            NegativeHeaderAmounts
        ],
        [],
        [IntegrationImportType.NoImport, IntegrationImportType.AutoInvoice]
    );

    /// <summary>
    /// Uses nameof, which yields the simple class name and so matches the t.Name comparison in
    /// GetIntegrationType; RillionOne and InvoiceHistoryImport share the same integration type.
    /// </summary>
    public static Integration MediusApa { get; } = new(
        IntegrationName.MediusApa,
        "Medius APA",
        $"{AzureLogosUrl}/logo-medius-apa.svg",
        null,
        true,
        false,
        IntegrationType.InvoiceHistory,
        nameof(InvoiceHistoryIntegration),
        "MediusApaApi",
        [],
        [
            IntegrationPart.ImportInvoiceHistory
        ],
        [
            IntegrationFeature.ImportInvoiceHistory
        ],
        [],
        []
    );

    /// <summary>
    /// Same shape as MediusApa: only the name, display name, logo and API type name differ.
    /// </summary>
    public static Integration RillionOne { get; } = new(
        IntegrationName.RillionOne,
        "Rillion One",
        $"{AzureLogosUrl}/logo-rillion.svg",
        null,
        true,
        false,
        IntegrationType.InvoiceHistory,
        nameof(InvoiceHistoryIntegration),
        "RillionOneApi",
        [],
        [
            IntegrationPart.ImportInvoiceHistory
        ],
        [
            IntegrationFeature.ImportInvoiceHistory
        ],
        [],
        []
    );

    /// <summary>
    /// Typed NoIntegration, with ImportInvoices as its sole part and empty feature and opt-in
    /// lists.
    /// </summary>
    public static Integration AutoInvoice { get; } = new(
        IntegrationName.AutoInvoice,
        "Auto Invoice",
        $"{AzureLogosUrl}/logo-autoinvoice.png",
        null,
        true,
        false,
        IntegrationType.NoIntegration,
        "AutoInvoiceIntegration",
        "AutoInvoiceApi",
        [],
        [
            ImportInvoices
        ],
        [],
        [],
        [IntegrationImportType.NoImport, IntegrationImportType.AutoInvoice]
    );

    /// <summary>
    /// Contract entry whose sole part is ProjectData; SpirisTid has the same shape.
    /// </summary>
    public static Integration Severa { get; } = new(
        IntegrationName.Severa,
        "Severa",
        $"{AzureLogosUrl}/logo-severa.svg",
        null,
        true,
        false,
        IntegrationType.Contract,
        "SeveraIntegration",
        "SeveraApi",
        [],
        [
            ProjectData,
        ],
        [],
        [],
        []
    );

    /// <summary>
    /// Identical in shape to Severa apart from its names and a .webp logo.
    /// </summary>
    public static Integration SpirisTid { get; } = new(
        IntegrationName.SpirisTid,
        "Spiris Tid",
        $"{AzureLogosUrl}/logo-spiris-tid.webp",
        null,
        true,
        false,
        IntegrationType.Contract,
        "SpirisTidIntegration",
        "SpirisTidApi",
        [],
        [
            ProjectData,
        ],
        [],
        [],
        []
    );

    /// <summary>
    /// Contract entry like Severa, but with UploadDocuments as its only part.
    /// </summary>
    public static Integration Omnimodular { get; } = new(
        IntegrationName.Omnimodular,
        "Omnimodular",
        $"{AzureLogosUrl}/logo-omnimodular.png",
        null,
        true,
        false,
        IntegrationType.Contract,
        "OmnimodularIntegration",
        "OmnimodularApi",
        [],
        [
            UploadDocuments
        ],
        [],
        [],
        []
    );

    /// <summary>
    /// Both type names come from nameof, so renaming those classes updates them; the string
    /// literals used by other entries do not follow a rename, and their lookups would then return
    /// null.
    /// </summary>
    public static Integration InvoiceHistoryImport { get; } = new(
        IntegrationName.InvoiceHistoryImport,
        "Invoice history import",
        $"{AzureLogosUrl}/download-cloud.svg",
        null,
        true,
        false,
        IntegrationType.InvoiceHistoryImport,
        nameof(InvoiceHistoryIntegration),
        nameof(InvoiceHistoryApiAdapter),
        [],
        [
            IntegrationPart.ImportInvoiceHistory
        ],
        [],
        [],
        []
    );
    // ReSharper restore InconsistentNaming

    public static Integration Find(IntegrationName name) =>
        Integrations.Find(i => name == i.Name)
        ?? throw new NotSupportedException($"Identifier '{name}' not supported");

    /// <summary>
    /// Returns the first entry, in registration order, whose GetStringName equals name exactly
    /// (ordinal, case-sensitive) or whose Name.ToString() matches via EqualsIgnoreCase. No match
    /// throws NotSupportedException, as the other overload does, and a null name throws
    /// NullReferenceException from name.Equals.
    /// </summary>
    public static Integration Find(string name) =>
        Integrations.Find(i => name.Equals(i.GetStringName()) || name.EqualsIgnoreCase(i.Name.ToString()))
        ?? throw new NotSupportedException($"Identifier '{name}' not supported");

    /// <summary>
    /// A read-only wrapper over the live list, not a copy: callers cannot add or remove, but they
    /// do see instances registered later, for example by subclasses.
    /// </summary>
    public static ReadOnlyCollection<Integration> All() => Integrations.AsReadOnly();

    /// <summary>
    /// The form produced here is one of the two spellings Find(string) accepts.
    /// </summary>
    public string GetStringName() => Name.EnumMember();

    /// <summary>
    /// On every call, scans each type of every assembly currently loaded into the AppDomain and
    /// compares only the simple Name, so namespaces are ignored and the first match in enumeration
    /// order wins. Assemblies not yet loaded are never searched. A null Type matches no type and
    /// yields null. Assembly.GetTypes can throw ReflectionTypeLoadException if an assembly's types
    /// fail to load.
    /// </summary>
    public Type? GetIntegrationType() =>
        AppDomain.CurrentDomain
            .GetAssemblies()
            .SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == Type);

    /// <summary>
    /// Same scan as GetIntegrationType, matched against ApiType instead.
    /// </summary>
    public Type? GetApiType() =>
        AppDomain.CurrentDomain
            .GetAssemblies()
            .SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == ApiType);

    /// <summary>
    /// Every construction, including through a subclass, ends by registering the instance, so
    /// building an instance is not side-effect free.
    /// </summary>
    protected Integration(
        IntegrationName name,
        string displayName,
        string logoUrl,
        string? logoUrlDark,
        bool active,
        bool onPrem,
        IntegrationType integrationType,
        string? type,
        string? apiType,
        List<string> scope,
        List<IntegrationPart> parts,
        List<IntegrationFeature>? features,
        List<IntegrationFeature>? optInFeatures,
        List<IntegrationImportType>? invoiceImportOptions
    ) {
        Name = name;
        // A null display name throws here, before any later property is set.
        DisplayName = displayName ?? throw new ArgumentException("Integration must have a display name", nameof(displayName));
        LogoUrl = logoUrl ?? throw new ArgumentException("Integration must have a logo url", nameof(logoUrl));
        LogoUrlDark = logoUrlDark;
        Active = active;
        OnPrem = onPrem;
        IntegrationType = integrationType;
        Type = type;
        ApiType = apiType;
        Scope = scope;
        // A null list throws NullReferenceException on Count rather than ArgumentException; an
        // empty list throws ArgumentException.
        if (parts.Count is <= 0) throw new ArgumentException("Integration must have at least one part", nameof(parts));
        Parts = parts;
        Features = features;
        OptInFeatures = optInFeatures;
        InvoiceImportOptions = invoiceImportOptions;

        // Catches the empty string, which the ?? check above lets through: "" passes that
        // assignment and throws here.
        if (string.IsNullOrEmpty(displayName)) throw new ArgumentException("Integration must have a display name", nameof(displayName));
        if (string.IsNullOrEmpty(logoUrl)) throw new ArgumentException("Integration must have a logo url", nameof(logoUrl));
        if (parts.Count == 0) throw new ArgumentException("Integration must have at least one part", nameof(parts));

        // Registration comes last, so an instance that fails validation never enters the list. A
        // throw from any static instance aborts type initialization, however, and later uses of
        // the class then raise TypeInitializationException. Duplicates are not checked.
        Integrations.Add(this);
    }
}
