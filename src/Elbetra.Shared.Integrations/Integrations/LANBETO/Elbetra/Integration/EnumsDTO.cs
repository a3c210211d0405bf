/*
 * Defines four enums that classify integrations: which system an integration is, its kind, the
 * features it can support and how invoices are imported. Each member pairs an explicit integer
 * with an upper-case EnumMember string, which serializers that honor EnumMember use as the text
 * form. Only IntegrationName carries converter attributes, so the other three depend on whatever
 * converters the serializer settings supply.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Elbetra.Shared.Util.Converters;
// ReSharper disable InconsistentNaming

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;

/// <summary>
/// The attribute passes IntegrationName.Unknown to the SafeEnumConverter constructor; Unknown is
/// also 0, the default for an unassigned field of this type.
/// </summary>
[JsonConverter(typeof(SafeEnumConverter), IntegrationName.Unknown)]
[TypeConverter(typeof(EnumTypeConverter<IntegrationName>))]
public enum IntegrationName
{
    /// <summary>
    /// The numbers are explicit, so a member added at the end leaves existing values alone, while
    /// renumbering would change what any stored or integer-serialized value means.
    /// </summary>
    [EnumMember(Value = "UNKNOWN")]
    Unknown = 0,
    [EnumMember(Value = "ELBETRA")]
    Elbetra = 1,
    [EnumMember(Value = "EACCOUNTING")]
    Eaccounting = 2,
    [EnumMember(Value = "VISMA_NET")]
    VismaNet = 3,
    [EnumMember(Value = "FORTNOX")]
    Fortnox = 4,
    [EnumMember(Value = "VISMA_ADMIN")]
    VismaAdmin = 5,
    [EnumMember(Value = "VISMA_ADMIN_ABACUS")]
    VismaAdminAbacus = 6,
    [EnumMember(Value = "AUTO_INVOICE")]
    AutoInvoice = 7,
    [EnumMember(Value = "SEVERA")]
    Severa = 8,
    [EnumMember(Value = "SPIRIS_TID")]
    SpirisTid = 9,
    /// <summary>
    /// IntegrationType uses the same INVOICE_HISTORY_IMPORT string with 3, not 10, so casting the
    /// integer from one enum to the other does not give the matching member.
    /// </summary>
    [EnumMember(Value = "INVOICE_HISTORY_IMPORT")]
    InvoiceHistoryImport = 10,
    [EnumMember(Value = "MEDIUS_APA")]
    MediusApa = 11,
    [EnumMember(Value = "OMNIMODULAR")]
    Omnimodular = 12,
    [EnumMember(Value = "RILLION_ONE")]
    RillionOne = 13,
    [EnumMember(Value = "WINASSIST")]
    Winassist = 14
}

/// <summary>
/// INVOICE_HISTORY_IMPORT (3) and INVOICE_HISTORY (6) are separate members here, so code that
/// switches on one does not match the other.
/// </summary>
public enum IntegrationType
{
    [EnumMember(Value = "ERP")]
    Erp = 0,
    [EnumMember(Value = "LANBETO")]
    Lanbeto = 1,
    [EnumMember(Value = "INVOICE_EXCHANGE")]
    InvoiceExchange = 2,
    [EnumMember(Value = "INVOICE_HISTORY_IMPORT")]
    InvoiceHistoryImport = 3,
    [EnumMember(Value = "OTHER")]
    Other = 4,
    [EnumMember(Value = "UNSPECIFIED")]
    Unspecified = 5,
    [EnumMember(Value = "INVOICE_HISTORY")]
    InvoiceHistory = 6,
    [EnumMember(Value = "NO_INTEGRATION")]
    NoIntegration = 7,
    [EnumMember(Value = "CONTRACT")]
    Contract = 8
}

/// <summary>
/// Values run from 0 to 26 without gaps.
/// </summary>
public enum IntegrationFeature
{
    [EnumMember(Value = "PRE_BOOKING")]
    PreBooking = 0,
    [EnumMember(Value = "DEFERRAL_CODE")]
    DeferralCode = 1,
    [EnumMember(Value = "DEFERRAL_DIALOG")]
    DeferralDialog = 2,
    [EnumMember(Value = "PROJECT")]
    Project = 3,
    [EnumMember(Value = "PROJECT_TASK")]
    ProjectTask = 4,
    [EnumMember(Value = "VAT_CODE")]
    VatCode = 5,
    [EnumMember(Value = "SUPPLIER_FORCE_CURRENCY")]
    SupplierForceCurrency = 6,
    [EnumMember(Value = "INVOICE_DATE_FORCE_BOOKING_DATE")]
    InvoiceDateForceBookingDate = 7,
    [EnumMember(Value = "PURCHASE_ORDER")]
    PurchaseOrder = 8,
    [EnumMember(Value = "PERIOD")]
    Period = 9,
    [EnumMember(Value = "INVENTORY")]
    Inventory = 10,
    [EnumMember(Value = "ACCOUNTING_COMBINATION")]
    AccountingCombination = 11,
    [EnumMember(Value = "UPDATE_AMOUNTS_POST_BOOKING")]
    UpdateAmountsPostBooking = 12,
    [EnumMember(Value = "SUPPLIER_EDIT")]
    SupplierEdit = 13,
    [EnumMember(Value = "SUPPLIER_DIMENSION_EDIT")]
    SupplierDimensionEdit = 14,
    [EnumMember(Value = "ACCOUNT_EDIT")]
    AccountEdit = 15,
    [EnumMember(Value = "PROJECT_EDIT")]
    ProjectEdit = 16,
    [EnumMember(Value = "DIMENSION_EDIT")]
    DimensionEdit = 17,
    [EnumMember(Value = "VOID_INVOICE")]
    VoidInvoice = 18,
    [EnumMember(Value = "IMPORT_INVOICE")]
    ImportInvoice = 19,
    [EnumMember(Value = "IMPORT_INVOICE_HISTORY")]
    ImportInvoiceHistory = 20,
    [EnumMember(Value = "SUPPLIER_CLASS")]
    SupplierClass = 21,
    [EnumMember(Value = "SUPPLIER_LOCATION")]
    SupplierLocation = 22,
    [EnumMember(Value = "NEGATIVE_HEADER_AMOUNTS")]
    NegativeHeaderAmounts = 23,
    [EnumMember(Value = "PAYMENT_TERMS")]
    PaymentTerms = 24,
    [EnumMember(Value = "UNIT_OF_MEASURE")]
    UnitOfMeasure = 25,
    [EnumMember(Value = "EDIT_PROJECT_MANAGER")]
    EditProjectManager = 26,
}

/// <summary>
/// The ERP string and value 0 repeat IntegrationType.Erp, but the two are distinct types and need
/// an explicit conversion between them.
/// </summary>
public enum IntegrationImportType
{
    [EnumMember(Value = "ERP")]
    Erp = 0,
    [EnumMember(Value = "AUTO_INVOICE")]
    AutoInvoice = 1,
    [EnumMember(Value = "NO_IMPORT")]
    NoImport = 2     
}
