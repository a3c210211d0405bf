/*
 * Builds accounting rules from a collection of entities through a fluent, self-typed builder. A
 * caller picks one trigger (a From method) and one rule target (a To method); each stores a
 * register type, an optional external id and a per-entity function. CreateAccountingRules
 * validates these settings and maps each entity to a registry rule. It groups entities whose
 * registry rules compare equal, discards the group keyed null, and emits one active rule per group
 * whose trigger match lists that group's trigger values. Subclasses supply the relation lookup,
 * register names and ids, and, for restricted relations, the parsing of value lists.
 */
using System.Diagnostics.CodeAnalysis;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.AccountingRuleDTO.Enums;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.API.DTO.DefaultAccountingDTO;
using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Enums;
using Elbetra.Shared.Util.Extensions;

namespace Elbetra.Shared.Integrations.Integrations.ERP;

/// <summary>
/// TFactory must be the deriving class itself, so every fluent method returns the concrete subclass
/// and the calls can be chained.
/// </summary>
public abstract class AccountingRuleFactory<
  TEntity,
  [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]TFactory
> where TFactory : AccountingRuleFactory<TEntity, TFactory> {
  #region Settings
  /// <summary>
  /// Trigger settings, filled by the From methods: they decide which register values make a
  /// generated rule apply.
  /// </summary>
  private AccountingRegisterType? triggerType;
  private string? triggerTypeExternalId;
  private Func<TEntity, string?>? triggerValueFunc;

  /// <summary>
  /// Rule settings, filled by the To methods: they decide which register each rule constrains and
  /// how.
  /// </summary>
  private AccountingRegisterType? ruleType;
  private string? ruleTypeExternalId;
  private Func<TEntity, (string? setting, string? value)>? ruleRelationFunc;
  #endregion
  
  /// <summary>
  /// When set, replaces the default rendering of a rule's value in both the generated name and the
  /// external id.
  /// </summary>
  private Func<string, string>? ruleNameValueFunc;
  
  private readonly TFactory FactoryInstance;

  protected AccountingRuleFactory() {
    // The cast succeeds only when the subclass passes itself as TFactory; otherwise construction
    // throws.
    FactoryInstance = (TFactory)this;
  }
  
  #region Public Trigger Methods
  /// <summary>
  /// Each From call overwrites the earlier trigger, so the last one wins, and it resets the
  /// external id to null except for FromDimension.
  /// </summary>
  public TFactory FromAccount(Func<TEntity, string?> func) =>
    TriggerType(AccountingRegisterType.Account)
      .TriggerValueFunc(func);
  
  public TFactory FromSupplier(Func<TEntity, string?> func) =>
    TriggerType(AccountingRegisterType.Supplier)
      .TriggerValueFunc(func);
  
  public TFactory FromProject(Func<TEntity, string?> func) =>
    TriggerType(AccountingRegisterType.Project)
      .TriggerValueFunc(func);

  public TFactory FromDimension(string externalId, Func<TEntity, string?> func) =>
    TriggerType(AccountingRegisterType.Dimension, externalId)
      .TriggerValueFunc(func);
  #endregion
  #region Public Rule Methods
  public TFactory ToAccount(Func<TEntity, (string? setting, string? value)> func) =>
    RuleType(AccountingRegisterType.Account)
      .RuleRelationFunc(func);

  public TFactory ToProject(Func<TEntity, (string? setting, string? value)> func) =>
    RuleType(AccountingRegisterType.Project)
      .RuleRelationFunc(func);
  
  /// <summary>
  /// Yields blockedSetting when func is true and a null setting otherwise, always with a null
  /// value; GetRelation decides what either means.
  /// </summary>
  public TFactory ToBlockProject(string blockedSetting, Func<TEntity, bool> func) =>
    RuleType(AccountingRegisterType.Project)
      .RuleRelationFunc(entity => (func(entity) ? blockedSetting : null, null));

  public TFactory ToVatCode(Func<TEntity, (string? setting, string? value)> func) =>
    RuleType(AccountingRegisterType.VatCode)
      .RuleRelationFunc(func);
  
  public TFactory ToDimension(
    string externalId,
    Func<TEntity, (string? setting, string? value)> func
  ) =>
    RuleType(AccountingRegisterType.Dimension, externalId)
      .RuleRelationFunc(func);
  #endregion
  
  #region Public utility methods
  public TFactory WithValueName(Func<string, string> func) {
    ruleNameValueFunc = func;
    
    return FactoryInstance;
  }
  #endregion
  
  /// <summary>
  /// ValidateSetup runs first so that the functions used later through the null-forgiving operator
  /// are known to be set.
  /// </summary>
  public List<AccountingRule> CreateAccountingRules(IEnumerable<TEntity> entities) {
    ValidateSetup();
    
    var rules = entities
      .GroupByAsList(CreateRegistryRule, RegistryMatch.Comparer)
      .WhereKeyNotNull()
      .SelectAsList(CreateAccountingRule);
    
    return rules;
  }

  protected abstract AccountingRelation GetRelation(string setting, string? value);
  protected abstract string RegisterName(RegistryMatch registryMatch);
  protected abstract string RegisterId(RegistryMatch registryMatch);

  /// <summary>
  /// Called only for Operation.Some with a non-empty value; the result becomes the registry rule's
  /// Value.
  /// </summary>
  protected virtual object ToIdList(string value)
    => throw new NotSupportedException($"ToIdList needs to be implemented when using {Operation.Some}");
  
  private TFactory TriggerType(AccountingRegisterType type, string? externalId = null) {
    triggerType = type;
    triggerTypeExternalId = externalId;

    return FactoryInstance;
  }

  private TFactory TriggerValueFunc(Func<TEntity, string?> func) {
    triggerValueFunc = func;
    
    return FactoryInstance;
  }
  
  /// <summary>
  /// Protected, unlike the trigger setters, so subclasses can add their own To methods.
  /// </summary>
  protected TFactory RuleType(AccountingRegisterType type, string? externalId = null) {
    ruleType = type; 
    ruleTypeExternalId = externalId;

    return FactoryInstance;
  }

  protected TFactory RuleRelationFunc(Func<TEntity, (string? setting, string? value)> func) {
    ruleRelationFunc = func;
    
    return FactoryInstance;
  }
  
  /// <summary>
  /// Dimension registers have no fixed identity, so an external id is required whenever Dimension
  /// is the trigger or rule type.
  /// </summary>
  private void ValidateSetup() {
    if (triggerType is null)
      throw new ArgumentException($"triggerType needs to be set");
    if (triggerType == AccountingRegisterType.Dimension && triggerTypeExternalId is null)
      throw new ArgumentException($"{nameof(triggerTypeExternalId)} needs to be set when using {AccountingRegisterType.Dimension}");
    if (triggerValueFunc is null)
      throw new ArgumentException($"triggerValueFunc needs to be set");
    
    if (ruleType is null)
      throw new ArgumentException($"ruleType needs to be set");
    if (ruleType == AccountingRegisterType.Dimension && ruleTypeExternalId is null)
      throw new ArgumentException($"{nameof(ruleTypeExternalId)} needs to be set when using {AccountingRegisterType.Dimension}");
    if (ruleRelationFunc is null)
      throw new ArgumentException($"ruleRelationFunc needs to be set");
  }

  /// <summary>
  /// For example, a pair ("X", "7") that GetRelation maps to Preselected gives Operation.Eq with
  /// Value "7", while a pair mapped to Unknown returns null.
  /// </summary>
  private RegistryRule? CreateRegistryRule(TEntity entity) {
    var (setting, value) = ruleRelationFunc!(entity);
    var relation = GetRelation(setting, value);

    if (relation == AccountingRelation.Unknown)
      return null;

    var operation = RelationToOperation(relation);

    var registryRule = new RegistryRule {
      Relation = relation,
      Operation = operation,
      Value = operation switch {
        Operation.Eq => value,
        Operation.Some when !string.IsNullOrEmpty(value) => ToIdList(value),
        _ => null
      },
      RegisterType = ruleType,
      RegisterExternalId = ruleTypeExternalId
    };
    
    return registryRule;
  }

  /// <summary>
  /// Unknown is filtered out before this point, so only relations not listed here reach the throw.
  /// </summary>
  private static Operation? RelationToOperation(AccountingRelation accountingRelation)
    => accountingRelation switch {
      AccountingRelation.Forced
        or AccountingRelation.MandatoryPreselected
        or AccountingRelation.Preselected => Operation.Eq,
      
      AccountingRelation.Mandatory => Operation.Exists,
      AccountingRelation.Blocked => Operation.NotExists,
      AccountingRelation.Restricted => Operation.Some,
      _ => throw new NotSupportedException()
    };

  private AccountingRule CreateAccountingRule(
    IGrouping<RegistryRule, TEntity> group
  ) {
    // Collects the trigger value of every entity in the group, dropping nulls, so one rule matches
    // all of them at once.
    var registryMatch = new RegistryMatch {
      Operation = Operation.Some,
      Value = group.Select(entity => triggerValueFunc!(entity)).NotNull(),
      RegisterType = triggerType,
      RegisterExternalId = triggerTypeExternalId
    };
    
    var rule = new AccountingRule {
      Name = RuleName(registryMatch, group.Key),
      ExternalId = RuleId(registryMatch, group.Key),
      Active = true,
      TriggerMatches = new HashSet<RegistryMatch> { registryMatch },
      RegistryRules = new HashSet<RegistryRule> { group.Key }
    };
    
    return rule;
  }

  /// <summary>
  /// Builds the name as trigger register name, verb, rule register name and value, e.g. "Account
  /// Blocking Project".
  /// </summary>
  private string RuleName(RegistryMatch triggerMatch, RegistryRule rule) {
    var relation = rule.Relation switch {
      AccountingRelation.Blocked => "Blocking",
      AccountingRelation.Mandatory
        or AccountingRelation.MandatoryPreselected => "Requiring",
      AccountingRelation.Preselected => "Preselecting",
      AccountingRelation.Restricted => "Restricting",
      AccountingRelation.Forced => "Forcing",
      _ => throw new NotSupportedException()
    };
    
    var matchName = RegisterName(triggerMatch);
    var ruleName = RegisterName(rule);

    string valueName;
    
    if (ruleNameValueFunc is not null)
      valueName = $" {ruleNameValueFunc(rule.Value)}";
    else {
      // Eq shows its single value, and a string list shows its distinct entries in brackets; any
      // other value adds nothing.
      if (rule.Operation is Operation.Eq)
        valueName = $" {rule.Value}";
      else if (rule.Value is IEnumerable<string> valueList)
        valueName = $" ({string.Join(", ", valueList.Distinct())})";
      else
        valueName = "";
    }

    var name = $"{matchName} {relation} {ruleName}{valueName}";
    // Caps the name at 255 characters.
    return name.Length < 255 ? name : name[..255];
  }
  
  private string RuleId(RegistryMatch triggerMatch, RegistryRule rule) {
    var ruleId = RegisterId(rule);

    string valueName;
    
    // Mirrors RuleName but joins values with underscores for use inside an id.
    if (ruleNameValueFunc is not null)
      valueName = $"_{ruleNameValueFunc(rule.Value)}";
    else {
      if (rule.Operation is Operation.Eq)
        valueName = $"_{rule.Value}";
      else if (rule.Value is IEnumerable<string> valueList)
        valueName = $"_{string.Join("_", valueList.Distinct())}";
      else
        valueName = "";
    }

    var shortenedRuleId = ruleId + valueName;
    // The rule part is cut to 50 characters before the trigger id and relation are prefixed, so a
    // long value list cannot crowd them out.
    shortenedRuleId = shortenedRuleId.Length < 50 ? shortenedRuleId : shortenedRuleId[..50];

    // For example, trigger id "ACC", relation Blocked and rule part "PRJ" give "ACC_Blocked_PRJ",
    // which is then capped at 255 characters.
    var ruleExternalId = $"{RegisterId(triggerMatch)}_{rule.Relation}_{shortenedRuleId}";
    return ruleExternalId.Length < 255 ? ruleExternalId : ruleExternalId[..255];
  }
}
