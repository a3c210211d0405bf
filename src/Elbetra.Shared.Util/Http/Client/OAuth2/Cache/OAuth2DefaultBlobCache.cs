/*
 * Stores OAuth2 tokens in Azure Blob Storage so they outlive the process, using one blob per
 * identifier inside a fixed container. SaveToCache turns the token into JSON, encrypts it with the
 * key read from configuration at construction, and uploads it. GetFromCache reverses those steps.
 * Both methods create the container if it is missing before touching the blob, so neither depends
 * on the other having run first.
 */
using Azure.Storage.Blobs.Models;
using Microsoft.Extensions.Configuration;
using Elbetra.Shared.Util.Common;
using Elbetra.Shared.Util.Config;
using Elbetra.Shared.Util.Encryption;
using Elbetra.Shared.Util.Extensions;
using Elbetra.Shared.Util.Http.Azure;

namespace Elbetra.Shared.Util.Http.Client.OAuth2.Cache;

public class OAuth2DefaultBlobCache : IOAuth2PersistantCache {
    private readonly AzureBlobClient client;
    private const string ContainerName = "oauth2-cache";
    private readonly string EncryptionKey;

    public OAuth2DefaultBlobCache(AzureBlobClient client, IConfiguration config) {
        this.client = client;
        EncryptionKey = config.GetConf(AppConfig.EncryptionKey);
    }

    public async Task<OAuth2Token?> GetFromCache(string identifier) {
        var container = client.GetBlobContainerClient(ContainerName);
        await container.CreateIfNotExistsAsync();
        
        var blobClient = container.GetBlobClient(identifier);
        
        // A missing blob means nothing has been cached for this identifier yet, and callers get
        // null instead of an exception.
        if (!await blobClient.ExistsAsync())
            return null;
        
        var blob = await blobClient.DownloadAsync();

        if (!blob.HasValue)
            return null;

        using var sr = new StreamReader(blob.Value.Content);
        var content = await sr.ReadToEndAsync();
        // Decryption needs the key that encrypted the blob, so SaveToCache and GetFromCache must
        // see the same configured key.
        var decryptedContent = AesEncryptor.Decrypt(EncryptionKey, content);
        return JsonUtil.Deserialize<OAuth2Token>(decryptedContent);
    }

    public async Task SaveToCache(string identifier, OAuth2Token token) {
        var container = client.GetBlobContainerClient(ContainerName);
        await container.CreateIfNotExistsAsync();
        
        var blobClient = container.GetBlobClient(identifier);

        var content = JsonUtil.Serialize(token);
        
        // Encrypt
        var encryptedContent = AesEncryptor.Encrypt(EncryptionKey, content);

        using var ms = new MemoryStream();
        await using var sw = new StreamWriter(ms);
        await sw.WriteAsync(encryptedContent);
        // Flushing pushes the writer's buffered text into the memory stream, and rewinding lets
        // UploadAsync read it from the start. Without either step, the upload would not carry the
        // whole encrypted text.
        await sw.FlushAsync();
        ms.Position = 0;
        // Overwrite is true, so each save replaces the earlier token for this identifier.
        await blobClient.UploadAsync(ms, true);
    }
}
