/*
 * Gives access to Azure Blob Storage containers named by the caller. It lists blobs by extension
 * within one folder level, matches attachment ids, uploads streams and issues read-only SAS links.
 * Every operation goes through GetBlobContainerClient, which builds a new BlobServiceClient from
 * the configured connection string on each call, so no client is kept between calls. The listing
 * methods log a warning when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Sas;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Elbetra.Shared.Util.Config;
using Elbetra.Shared.Util.Extensions;

namespace Elbetra.Shared.Util.Http.Azure;

public class AzureBlobClient(ILogger<AzureBlobClient> logger, IConfiguration config)
{
	/// <summary>
	/// Default SAS lifetime, used when GenerateSasUri gets no validFor.
	/// </summary>
	private const int SAS_EXPIRY_MINUTES = 20;

	public async Task<BlobClient?> FindFirstBlobWithExtension(string blobClientName, string extension, string? folder = null)
	{
		// Returning on the first yielded client ends the listing early, so the rest of the
		// container is not read.
		await foreach (var client in FindBlobWithExtension(blobClientName, extension, folder))
			return client;
		logger.LogWarning("Could not find any blob with extension {Extension} in {Folder}", extension, folder);
		return null;
	}

	public async IAsyncEnumerable<BlobClient> FindBlobWithExtension(string blobClientName, string extension, string? folder = null)
	{
		var blobContainerClient = GetBlobContainerClient(blobClientName);

		var foundOne = false;
		await foreach (var blobItem in blobContainerClient.GetBlobsAsync(prefix: folder))
		{
			// The suffix match is case-sensitive, so ".pdf" does not match "X.PDF".
			if (!blobItem.Name.EndsWith(extension)) continue;
			// Drops blobs nested deeper than the folder, for example with folder "docs",
			// "docs/a.pdf" leaves "a.pdf" and is kept, while "docs/old/a.pdf" leaves "old/a.pdf"
			// and is skipped; with no folder, blobs at every depth are returned.
			if (folder != null && blobItem.Name[(folder.Length + 1)..].Contains('/')) continue; // This is a blob, but not in the folder we're looking for

			foundOne = true;
			yield return blobContainerClient.GetBlobClient(blobItem.Name);
		}

		if (!foundOne) logger.LogWarning("Could not find any blob with extension {Extension} in {Folder}", extension, folder);
	}

	public BlobContainerClient GetBlobContainerClient(string blobClientName)
	{
		var connectionString = config.GetConf(AppConfig.AzureStorageConnString);
		var blobServiceClient = new BlobServiceClient(connectionString);
		return blobServiceClient.GetBlobContainerClient(blobClientName);
	}

	/// <summary>Upload a file to a given container</summary>
	/// <param name="stream">the file to upload</param>
	/// <param name="blobClientName">the container where the file will be stored</param>
	/// <param name="path">the path to where the file will live in the container with the file name</param>
	public async Task UploadFile(MemoryStream stream, string blobClientName, string path)
	{
		var blobContainerClient = GetBlobContainerClient(blobClientName);
		// Creates the container on first upload.
		await blobContainerClient.CreateIfNotExistsAsync();

		// Rewinds the stream so that content just written into it is uploaded from the start.
		stream.Position = 0;
		var blobClient = blobContainerClient.GetBlobClient(path);
		// This overload does not overwrite, so uploading to an existing path fails.
		await blobClient.UploadAsync(stream);
	}

	public Uri GenerateSasUri(string blobClientName, string path, TimeSpan? validFor = null)
	{
		validFor ??= TimeSpan.FromMinutes(SAS_EXPIRY_MINUTES);
		var blobContainerClient = GetBlobContainerClient(blobClientName);
		var blobClient = blobContainerClient.GetBlobClient(path);
		// The link is valid from now until now plus validFor, 20 minutes by default; signing this
		// way needs a connection string that carries the account key.
		var sasBuilder = new BlobSasBuilder
		{
			BlobContainerName = blobClientName,
			BlobName = path,
			Resource = "b", //b = blob it's a storage account or container in alot of cases
			StartsOn = DateTimeOffset.UtcNow,
			ExpiresOn = DateTimeOffset.UtcNow.Add(validFor.Value),
		};

		sasBuilder.SetPermissions(BlobSasPermissions.Read);

		return blobClient.GenerateSasUri(sasBuilder);
	}

	public async Task<List<BlobClient>> GetAttachmentBlobs(List<string> attachmentIds, string? folder = null)
	{
		var blobContainerClient = GetBlobContainerClient("attachments");

		var result = new List<BlobClient>();
		await foreach (var blobItem in blobContainerClient.GetBlobsAsync(prefix: folder))
		{
			var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(blobItem.Name);
			// Folders and extensions are stripped, so id "abc" matches both "x/abc.pdf" and
			// "abc.png".
			if (attachmentIds.Contains(fileNameWithoutExtension)) result.Add(blobContainerClient.GetBlobClient(blobItem.Name));
		}

		if (result.Count == 0)
			logger.LogWarning("Could not find any blobs for attachments {Attachments} in {Folder}", attachmentIds, folder);
		return result;
	}
}
