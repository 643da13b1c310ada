/*
 * Uploads, downloads and deletes blobs in Azure Blob Storage for one school, using the connection
 * string from SchoolHelper and the school id passed to the constructor. Every public method first
 * resolves a container through getContainer, which maps the file type to a container name and
 * access level and creates the container when it is absent. Stored blobs are named from the school
 * id, the entity id and usually a UTC tick timestamp, and each upload returns a FileStorageModel
 * whose ID is the blob name that DownloadTextFile and DeleteFile later look up. Failures are
 * reported to Sentry and turned into null or false, so callers must check the result instead of
 * catching exceptions.
 */
using System;
using System.IO;
using System.Text;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using HeyRed.Mime;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using SchoolApp.Shared.Helpers;
using Sentry;

namespace SchoolApp.Base.Helpers
{
	public class StoreAzureHelper : BaseStoreAzureHelper
	{
		/// <summary>
		/// The school id is handed to the base class and appears later as this.SchoolId, the first
		/// segment of every blob name.
		/// </summary>
		public StoreAzureHelper(int schoolId) : base(SchoolHelper.StorageConnectionString, schoolId)
		{
		}

		public async Task<FileStorageModel> StoreImageStream(int entityId, Stream imageStream, StoreFileType fileType, string path)
		{
			return await this.StoreImageStream(entityId.ToString(), imageStream, fileType, path);
		}
		public async Task<FileStorageModel> StoreImageStream(string entityId, Stream imageStream, StoreFileType fileType, string path)
		{
			try
			{
				// Decoding first lets a URL-encoded path yield a readable name, e.g.
				// "photos%2Fmy%20pic.png" becomes "photos/my pic.png", giving fileName "my
				// pic.png" and extension ".png".
				path = HttpUtility.UrlDecode(path);
				var fileName = Path.GetFileName(path);
				var extension = Path.GetExtension(fileName); //.png, .jpg
				var res = await StoreImageStream(entityId, imageStream, fileType, fileName, extension);
				return res;
			}
			catch (Exception ex)
			{
				SentrySdk.CaptureException(ex);
				return null;
			}
		}
		public async Task<FileStorageModel> StoreImageStream(string entityId, Stream imageStream, StoreFileType fileType, string fileName, string extension)
		{
			try
			{
				BlobContainerClient container = await getContainer(fileType);
				var timestamp = DateTime.UtcNow.Ticks.ToString();
				// For school 5, entity "12" and extension ".png" the name is like
				// "5_12_638400000000000000.png"; the tick timestamp keeps repeated uploads for the
				// same entity from colliding, though overwrite is still allowed.
				BlobClient blockBlob = container.GetBlobClient($"{this.SchoolId}_{entityId}_{timestamp}{extension}");
				await blockBlob.UploadAsync(imageStream, overwrite: true);
				// The content type is set in a second call after the upload; if that call fails,
				// setContainerContentType only logs it, so the upload is still returned as a
				// success.
				await setContainerContentType(blockBlob, MimeTypesMap.GetMimeType(fileName));

				return new FileStorageModel()
				{
					ID = blockBlob.Name,
					Name = timestamp + ".jpg",
					StorageURL = blockBlob.Uri.AbsoluteUri,
					FileType = FileStorageType.InDB,
					ContentType = MimeTypesMap.GetMimeType(fileName)
				};
			}
			catch (Exception ex)
			{
				SentrySdk.CaptureException(ex);
				return null;
			}
		}
		public async Task<FileStorageModel> StoreStream(int entityId, Stream imageStream, StoreFileType fileType, string path)
		{
			try
			{
				path = HttpUtility.UrlDecode(path);
				var fileName = Path.GetFileName(path);  
				// Unlike StoreImageStream, the original file name is kept and returned as Name,
				// and the extension is taken inside StoreStreamWithName.
				var res = await StoreStreamWithName(entityId, imageStream, fileType, fileName);
				return res;
			}
			catch (Exception ex)
			{
				SentrySdk.CaptureException(ex);
				return null;
			}
		}
		public async Task<FileStorageModel> StoreStreamWithName(int entityId, Stream imageStream, StoreFileType fileType, string fileName)
		{
			try
			{

				BlobContainerClient container = await getContainer(fileType);
				var timestamp = DateTime.UtcNow.Ticks.ToString();
				BlobClient blockBlob = container.GetBlobClient($"{this.SchoolId}_{entityId}_{timestamp}{Path.GetExtension(fileName)}");

				await blockBlob.UploadAsync(imageStream, overwrite: true);
				await setContainerContentType(blockBlob, MimeTypesMap.GetMimeType(fileName));

				return new FileStorageModel()
				{
					ID = blockBlob.Name,
					Name = fileName,
					StorageURL = blockBlob.Uri.AbsoluteUri,
					FileType = FileStorageType.InFS,
					ContentType = MimeTypesMap.GetMimeType(fileName)
				};
			}
			catch (Exception ex)
			{
				SentrySdk.CaptureException(ex);
				return null;
			}
		}

		public async Task<FileStorageModel> StoreByteArray(int entityId, string fileName, byte[] array, StoreFileType fileType)
		{
			try
			{
				BlobContainerClient container = await getContainer(fileType);
				var timestamp = DateTime.UtcNow.Ticks.ToString();
				BlobClient blockBlob = container.GetBlobClient($"{this.SchoolId}_{entityId}_{timestamp}{Path.GetExtension(fileName)}");
				// The whole byte array is wrapped in a stream, so memory use equals the file size;
				// an empty array uploads an empty blob.
				using (var stream = new MemoryStream(array))
				{
					stream.Seek(0, SeekOrigin.Begin);
					await blockBlob.UploadAsync(stream, overwrite: true);
				}
				await setContainerContentType(blockBlob, MimeTypesMap.GetMimeType(fileName));

				return new FileStorageModel()
				{
					ID = blockBlob.Name,
					Name = fileName,
					StorageURL = blockBlob.Uri.AbsoluteUri,
					ContentType = MimeTypesMap.GetMimeType(fileName)
				};
			}
			catch (Exception ex)
			{
				SentrySdk.CaptureException(ex);
				return null;

			}
		}

		public async Task<FileStorageModel> StoreEntityText(int entityId, string text, StoreFileType fileType)
		{
			try
			{
				BlobContainerClient container = await getContainer(fileType);
				// No timestamp is used here, so each entity has exactly one text blob and storing
				// again replaces the earlier one.
				BlobClient blockBlob = container.GetBlobClient($"{this.SchoolId}_{entityId}.htm");
				// Encoded as UTF-8 so that DownloadTextFile, which reads with UTF-8, gets the same
				// text back.
				var cArr = System.Text.Encoding.UTF8.GetBytes(text);
				using (var stream = new MemoryStream(cArr))
				{
					stream.Seek(0, SeekOrigin.Begin);
					await blockBlob.UploadAsync(stream, overwrite: true);
				}

				FileStorageModel fmodel = new FileStorageModel();
				fmodel.ID = blockBlob.Name;
				fmodel.Name = blockBlob.Name;
				fmodel.StorageURL = blockBlob.Uri.AbsoluteUri;
				return fmodel;
			}
			catch (Exception ex)
			{
				SentrySdk.CaptureException(ex);
				return null;
			}
		}

		public async Task<string> DownloadTextFile(FileStorageModel fileModel, StoreFileType fileType)
		{
			try
			{
				BlobContainerClient container = await getContainer(fileType);
				// fileModel.ID must be the blob name returned by an upload method, and fileType
				// must match the type used then, or the blob is looked up in the wrong container.
				BlobClient blockBlob = container.GetBlobClient(fileModel.ID);
				var blobClient = await blockBlob.DownloadAsync();
				using (var reader = new StreamReader(blobClient.Value.Content, System.Text.Encoding.UTF8))
				{
					return reader.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				SentrySdk.CaptureException(ex);
				return null;
			}
		}


		public async Task<bool> DeleteFile(FileStorageModel fileModel, StoreFileType fileType)
		{
			try
			{
				BlobContainerClient container = await getContainer(fileType);
				BlobClient blockBlob = container.GetBlobClient(fileModel.ID);
				// The result is true only when a blob was found and deleted, so a missing blob
				// gives false just like an error does.
				var blobClient = await blockBlob.DeleteIfExistsAsync();
				return blobClient;
			}
			catch (Exception ex)
			{
				SentrySdk.CaptureException(ex);
				return false;
			}
		}

		private async Task setContainerContentType(BlobClient blockBlob, string contentType)
		{
			try
			{
				await blockBlob.SetHttpHeadersAsync(new BlobHttpHeaders { ContentType = contentType });
			}
			catch (Exception ex)
			{
				SentrySdk.CaptureException(ex);
			}
		}

		private async Task<BlobContainerClient> getContainer(StoreFileType fileType)
		{
			// A new service client is built and the container existence is checked on every call,
			// so each storage operation costs an extra round trip.
			BlobServiceClient blobServiceClient = new BlobServiceClient(this.StorageConnectionString);
			var containerName = GetContainerName(fileType);
			var isPublic = IsPublicAccessType(fileType);
			// Get a reference to the container for this file type
			BlobContainerClient container = blobServiceClient.GetBlobContainerClient(containerName);

			// Create it if it doesn't already exist.
			await container.CreateIfNotExistsAsync(isPublic ? PublicAccessType.Blob : PublicAccessType.None);
			// Blob access lets anyone with the URL read individual blobs without listing the
			// container; None requires the account credentials for every read.
			return container;
		}

	}
}
