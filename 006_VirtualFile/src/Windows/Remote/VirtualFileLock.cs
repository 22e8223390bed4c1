/*
 * Implements the file operations of a WebDAV-backed item. Reads are ranged GET requests copied
 * into the caller's stream. Validation checks whether the local file stream has changed. Writes
 * take the item's lock, compare the incoming ETag with the local state identifier, and then
 * upload. Open and close do nothing. Values pass between steps through operationContext.Items:
 * reads take their log details from it, and validation stores its result there.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using VirtualFile.Exceptions;
using VirtualFile.Extensions;
using VirtualFile.Interface.File;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Interface.ResultContext;
using VirtualFile.Windows.FullSync;
using WebDav;

namespace VirtualFile.Windows.Remote {
    public partial class VirtualFileLock : VirtualFileSystemItemLock, IFile {
        public async Task OpenAsync(IOperationContext operationContext, IResultContext context) {
        }

        public async Task CloseAsync(IOperationContext operationContext, IResultContext context) {
        }

        /// <summary>
        /// Downloads length bytes from offset (a ranged GET) into output.
        /// </summary>
        public async Task ReadAsync(Stream output, long offset, long length, ITransferDataOperationContext operationContext, ITransferDataResultContext resultContext) {
            GetFileParameters getFileParameters = new GetFileParameters();
            getFileParameters.Headers["Cache-Control"] = "no-cache";
            getFileParameters.Headers["Pragma"] = "no-cache";
            // The Range end is inclusive, so offset 100 with length 50 becomes bytes=100-149.
            getFileParameters.Headers["Range"] = $"bytes={offset}-{offset + length - 1}";

            WebDavStreamResponse response = await WebDavClient.DownloadFileAsync(ItemPath.MakeAbsolute(Config.RemoteRootPath), getFileParameters, operationContext.CancellationToken);
            using (response.Response)
            using (response.Stream) {

            if (response.Response.IsSuccessStatusCode) {
                await response.Stream.CopyToAsync(output, BufferSize, length);
            } else {
                // On a failed response nothing is written to output and no exception is thrown;
                // the failure is only logged. The log entry takes the path, offset and length from
                // operationContext.Items, not from this method's parameters, so those keys must
                // already be set.
                LogManager.Add(new FileReadErrorLogEntry(operationContext.Items[VirtualFileManager.InternalItemPathLogKey].As<string>(), operationContext.Items[VirtualFileManager.InternalOffsetLogKey].As<long>(), operationContext.Items[VirtualFileManager.InternalLengthLogKey].As<long>(), this, $"File was not read or response was not successful! {response.Response.ReasonPhrase}"));
            }
            }
        }

        public async Task ValidateDataAsync(long offset, long length, IValidateDataOperationContext operationContext, IValidateDataResultContext resultContext) {
            bool valid = !operationContext.File.Stream.Changed;

            resultContext.IsValid = valid;

            // The same flag is kept in Items so later steps of this operation can read it.
            operationContext.Items[VirtualFileManager.InternalIsLocalFileStreamValidKey] = valid;
        }

        public async Task WriteAsync(IFileMetadata fileMetadata, Stream content = null, IOperationContext operationContext = null) {
            // The lock is taken before the ETag check and is then passed to the upload.
            ReaderWriterRecursiveLock fileLock = await GetLock(ItemPath);
            
            // A mismatch is only logged here, and a null ETag skips this comparison.
            if (fileMetadata.ETag != null && !fileMetadata.ETag.Equals(ExternalDataManager.GetLocalFileStateIdentifier(ItemPath))) {
                LogManager.Add(new FileETagDoesNotMatchLogEntry(ItemPath, fileMetadata.ETag ?? "null", ExternalDataManager.GetLocalFileStateIdentifier(ItemPath), this));
            }

            ExternalDataManager.CheckFileIdentifierMatches(ItemPath, fileMetadata.ETag);
            await PutFileRemoteAsync(content, fileLock, operationContext);
        }
    }
}
