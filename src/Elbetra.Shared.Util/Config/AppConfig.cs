/*
 * Names configuration keys as static AppConfig values. Each value converts implicitly to its key
 * string, so it can be passed wherever a string key is expected.
 */
using Elbetra.Shared.Util.Attributes.StronglyTypedEnum;

namespace Elbetra.Shared.Util.Config;

[StronglyTypedEnum]
public class AppConfig
{
	/// <summary>
	/// Every access to a static property below builds a new instance; only the first one for each
	/// key is kept here. Instances compare by reference, not by key.
	/// </summary>
	private static List<AppConfig> AppConfigs { get; } = [];

	private readonly string Key;

	/// <summary>
	/// Being protected, the constructor lets subclasses define more keys that register in the same
	/// list.
	/// </summary>
	protected AppConfig(string key)
	{
		Key = key;
		// The lock makes the check and the add one step, so two threads creating the same key
		// register only one instance.
		lock (AppConfigs)
			if (AppConfigs.All(c => c.Key != key)) AppConfigs.Add(this);
	}
	
	/// <summary>
	/// The key is returned exactly as written; keys mix upper-case, dashed and mixed-case styles.
	/// </summary>
	public static implicit operator string(AppConfig appConfig) => appConfig.Key;

	public static AppConfig VersionTag => new ("VERSION_TAG");
	public static AppConfig VersionDate => new ("VERSION_DATE");
    
    public static AppConfig Environment => new ("Environment");
    public static AppConfig LogOutgoingTraffic => new ("LOG_OUTGOING_TRAFFIC");
    public static AppConfig Quartz => new ("QUARTZ");
    
    public static AppConfig PollerIntervalDays => new ("POLLER_INTERVAL_DAYS");
    public static AppConfig PollerIntervalHours => new ("POLLER_INTERVAL_HOURS");
    public static AppConfig PollerIntervalMinutes => new ("POLLER_INTERVAL_MINUTES");
    public static AppConfig PollerIntervalSeconds => new ("POLLER_INTERVAL_SECONDS");

    public static AppConfig AzureStorageConnString => new ("azure-storage-connection-string");
	public static AppConfig AzureStorageAttachmentUrl => new ("azure-storage-attachments-url");

	public static AppConfig DatabaseUsername => new ("database-username");
	public static AppConfig DatabasePassword => new ("database-password");
	
	public static AppConfig EncryptionKey => new ("encryption-key");
	public static AppConfig KeyVaultUrl => new ("KEY_VAULT_URL");
}
