/*
 * Supplies the two built-in dimension types, cost center and profit center. Each is assembled from
 * the string constants in the nested Dimensions class and marked active.
 */
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DimensionDTO;

namespace Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API;

public static class ErpConstants
{
    /// <summary>
    /// The expression-bodied getter builds a new DimensionType on every access, so a caller can
    /// change the result without affecting other callers. The code constant is used for both Code
    /// and ExternalId.
    /// </summary>
    public static DimensionType Costcenter => new()
    {
        Code = Dimensions.CostcenterCode,
        Name = Dimensions.CostcenterName,
        ExternalId = Dimensions.CostcenterCode,
        TranslationKeySingular = Dimensions.CostcenterTranslationKeySingular,
        TranslationKeyPlural = Dimensions.CostcenterTranslationKeyPlural,
        Active = true
    };
    
    public static DimensionType Profitcenter => new()
    {
        Code = Dimensions.ProfitcenterCode,
        Name = Dimensions.ProfitcenterName,
        ExternalId = Dimensions.ProfitcenterCode,
        TranslationKeySingular = Dimensions.ProfitcenterTranslationKeySingular,
        TranslationKeyPlural = Dimensions.ProfitcenterTranslationKeyPlural,
        Active = true
    };
    
    /// <summary>
    /// Keys and display text for the built-in dimensions; the translation keys name singular and
    /// plural labels.
    /// </summary>
    public static class Dimensions
    {
        public const string CostcenterCode = "COSTCENTER";
        public const string CostcenterName = "Cost Center";
        public const string CostcenterTranslationKeySingular = "common.cost-center-singular";
        public const string CostcenterTranslationKeyPlural = "common.cost-center-plural";

        public const string ProfitcenterCode = "PROFITCENTER";
        public const string ProfitcenterName = "Profit Center";
        public const string ProfitcenterTranslationKeySingular = "common.profit-center-singular";
        public const string ProfitcenterTranslationKeyPlural = "common.profit-center-plural";
    }
}
