/*
 * Wraps a path in the user file system and reads or changes its Cloud Files placeholder state
 * through CldApi. Each instance method opens a fresh handle with Path.GetSafeHandle, disposes it
 * on return, and passes it to a static method that takes a handle. Metadata changes are
 * read-modify-write: GetFileMetadata collects the placeholder identity, attributes, times and size
 * into a FileSystemItemMetadata, the caller replaces one field, and UpdatePlaceholder writes the
 * result back with CfUpdatePlaceholder. Placeholder and sync queries go through GetState, which
 * maps FileAttributeTagInfo to state flags. Conversion runs in a fixed order: convert, update
 * metadata, optionally dehydrate, then set the sync state.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using VirtualFile.Exceptions;
using VirtualFile.Interface.File;
using VirtualFile.Windows.FileSystem;
using Vanara.Extensions;
using Vanara.InteropServices;
using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;
using static Vanara.PInvoke.Kernel32;
using FileAttributes = System.IO.FileAttributes;

namespace VirtualFile.Windows.Placeholder
{
    public partial class PlaceholderItem
    {
        /// <summary>
        /// Set once by the constructor. No handle is kept between calls: each instance method
        /// reopens the item from this path.
        /// </summary>
        public string Path;

        /// <summary>
        /// 设置文件的元数据
        /// </summary>
        /// <param name="fileSystemItemMetadata"></param>
        public virtual void SetMetadata(IFileSystemItemMetadata fileSystemItemMetadata)
        {
            // Writes the metadata's attributes, times, size and identity in one
            // CfUpdatePlaceholder call.
            using var handle = Path.GetSafeHandle();
            UpdatePlaceholder(handle, fileSystemItemMetadata);
        }
        

        #region 构造方法
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="userFileSystemPath">文件或文件夹路径</param>
        public PlaceholderItem(string userFileSystemPath)
        {
            // Existence is checked only here; the item can be moved or deleted afterwards.
            if (!System.IO.File.Exists(userFileSystemPath) &&
                !Directory.Exists(userFileSystemPath))
            {
                throw new FileNotFoundException(userFileSystemPath);
            }

            Path = userFileSystemPath;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="userFileSystemPath">文件或文件夹路径</param>
        /// <returns></returns>
        public static PlaceholderItem GetItem(string userFileSystemPath)
        {
            // Directories are tested first. Unlike the constructor, a missing path gives null
            // rather than an exception.
            if (Directory.Exists(userFileSystemPath))
            {
                return new PlaceholderDirectory(userFileSystemPath);
            }

            if (System.IO.File.Exists(userFileSystemPath))
            {
                return new PlaceholderFile(userFileSystemPath);
            }

            return null;
        }
        #endregion

        
        
        /// <summary>
        /// 获取文件状态
        /// </summary>
        /// <returns></returns>
        public PlaceholderState GetState()
        {
            using var handle = Path.GetSafeHandle();
            return GetState(handle);
        }

        
        
        /// <summary>
        /// 判断是否为占位符
        /// </summary>
        /// <param name="userFileSystemPath">文件或文件夹路径</param>
        /// <returns></returns>
        public static bool IsPlaceholder(string userFileSystemPath)
        {
            // Gives false both for a missing path, where TryGetPlaceState returns false, and for
            // an existing item that is not a placeholder.
            if (TryGetPlaceState(userFileSystemPath,out var isPlace))
            {
                return isPlace == true;
            }
            return false;
        }

        /// <summary>
        /// 获取占位符状态
        /// </summary>
        /// <param name="path">文件或文件夹路径</param>
        /// <param name="isPlace"></param>
        /// <returns></returns>
        internal static bool TryGetPlaceState(string path, out bool? isPlace)
        {
            // Both branches open the item with FILE_FLAG_BACKUP_SEMANTICS, which CreateFile needs
            // in order to open a directory. ReadWrite sharing lets the handle coexist with other
            // open handles.
            if (File.Exists(path))
            {
                // File
                using var m_safeHandlePlaceholder = CreateFile(path,
                    Kernel32.FileAccess.GENERIC_READ,
                    FileShare.ReadWrite,
                    null,
                    FileMode.Open,
                    FileFlagsAndAttributes.FILE_FLAG_BACKUP_SEMANTICS,
                    default);

                // GetState returns Invalid when the attribute read fails. Such an item counts as
                // not a placeholder, yet the method still returns true because the path exists.
                var state = GetState(m_safeHandlePlaceholder);
                isPlace = state != PlaceholderState.Invalid && state != PlaceholderState.Unknown;
                return true;
            }

            if (Directory.Exists(path))
            {
                // Dir
                using var m_safeHandlePlaceholder = CreateFile(path,
                    Kernel32.FileAccess.GENERIC_READ,
                    FileShare.ReadWrite,
                    null,
                    FileMode.Open,
                    FileFlagsAndAttributes.FILE_FLAG_BACKUP_SEMANTICS,
                    default);

                var state = GetState(m_safeHandlePlaceholder);
                isPlace = state != PlaceholderState.Invalid && state != PlaceholderState.Unknown;
                return true;
            }

            // Null paired with false lets callers tell a missing path apart from an item that is
            // not a placeholder.
            isPlace = null;
            return false;
        }

        /// <summary>
        /// 是否为占位符
        /// </summary>
        /// <param name="safeHandle"></param>
        /// <returns></returns>
        public static bool IsPlaceholder(SafeHandle safeHandle)
        {
            var state = GetState(safeHandle as SafeHFILE);
            // This overload is stricter than TryGetPlaceState: only a placeholder with the Partial flag
            // counts, so a full placeholder returns false here.
            return state != PlaceholderState.Invalid && (state & PlaceholderState.Partial) != 0;
        }

        
        /// <summary>
        /// 设置写同步状态
        /// <para>设置文件写同步状态为已同步</para>
        /// <para>设置文件写同步状态为未同步时在写入后会收到写操作发送的云筛选器请求（包括部分哈希查询和填充请求/通知等）</para>
        /// </summary>
        /// <param name="inSync">true 为已同步|false为未同步</param>
        public void SetInSync(bool inSync)
        {
            using var handle = Path.GetSafeHandle();
            SetInSync(handle, inSync);
        }

        /// <summary>
        /// 获取写同步状态
        /// </summary>
        /// <returns></returns>
        public bool GetInSync()
        {
            using var handle = Path.GetSafeHandle();
            return GetInSync(handle);
        }

        /// <summary>
        /// Returns true whenever it returns. An item whose state can't be read yields isSync false,
        /// because GetState then gives Invalid.
        /// </summary>
        internal bool TryGetInSync(out bool? isSync)
        {
            using var handle = Path.GetSafeHandle();

            isSync = GetInSync(handle);
            return true;
        }
        #region 占位符

        /// <summary>
        /// 获取占位符 ItemId
        /// </summary>
        /// <returns></returns>
        public byte[] GetItemId()
        {
            using var handle = Path.GetSafeHandle();
            return GetItemId(handle);
        }
        

        /// <summary>
        /// The current attributes, times and size are read back first so the update keeps them. The
        /// new identity replaces the old one entirely.
        /// </summary>
        public void SetItemId(byte[] itemId)
        {
            using var handle = Path.GetSafeHandle();

            var meda = GetFileMetadata(handle);
            meda.FileIdentity = itemId;

            UpdatePlaceholder(handle, meda);
        }

        /// <summary>
        /// 获取占位符 CustomData
        /// </summary>
        /// <returns></returns>
        public byte[] GetCustomData()
        {
            using var handle = Path.GetSafeHandle();
            return GetCustomData(handle);
        }

        /// <summary>
        /// Uses the same read-modify-write as SetItemId, setting CustomData on the metadata before
        /// passing it to UpdatePlaceholder.
        /// </summary>
        public void SetCustomData(byte[] customData)
        {
            using var handle = Path.GetSafeHandle();

            var meda = GetFileMetadata(handle);
            meda.CustomData = customData;

            UpdatePlaceholder(handle, meda);
        }

        #endregion

        
        /// <summary>
        /// The cast to FileFlagsAndAttributes only reinterprets the attribute bits that .NET
        /// returns, so the pinned bit can be tested.
        /// </summary>
        public bool IsPinned()
        {
            var attributes = (FileFlagsAndAttributes) File.GetAttributes(Path);
            return attributes.HasFlag(FileFlagsAndAttributes.FILE_ATTRIBUTE_PINNED);
        }

        #region 扩展方法
        #region 有关占位符

        /// <summary>
        /// 获取占位符写同步状态
        /// </summary>
        /// <returns></returns>
        public static bool GetInSync(SafeHFILE safeHandle)
        {
            // The PlaceholderState is cast back to CF_PLACEHOLDER_STATE to test the in-sync bit.
            // An invalid state, including one from a failed attribute read, gives false.
            var state = (CF_PLACEHOLDER_STATE) GetState(safeHandle);
            return state != CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_INVALID &&
                   state.HasFlag(CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_IN_SYNC);
        }

        /// <summary>
        /// 设置占位符写同步状态
        /// <para>设置文件写同步状态为已同步</para>
        /// <para>设置文件写同步状态为未同步时在写入后会收到写操作发送的云筛选器请求（包括部分哈希查询和填充请求/通知等）</para>
        /// </summary>
        /// <param name="safeHandle"></param>
        public static void SetInSync(SafeHFILE safeHandle,bool inSync)
        {
            // ThrowIfFailed turns a failing HRESULT into an exception, so the caller never sees a
            // silent failure here.
            CfSetInSyncState(safeHandle,
                inSync ? CF_IN_SYNC_STATE.CF_IN_SYNC_STATE_IN_SYNC : CF_IN_SYNC_STATE.CF_IN_SYNC_STATE_NOT_IN_SYNC,
                CF_SET_IN_SYNC_FLAGS.CF_SET_IN_SYNC_FLAG_NONE,
                default).ThrowIfFailed();
        }



        /// <summary>
        /// 获取占位符 ItemId
        /// </summary>
        /// <returns></returns>
        public static byte[] GetItemId(SafeHFILE safeHandle)
        {
            return GetFileMetadata(safeHandle).FileIdentity;
        }

        /// <summary>
        /// 获取占位符 CustomData
        /// </summary>
        /// <returns></returns>
        public static byte[] GetCustomData(SafeHFILE safeHandle)
        {
            return GetFileMetadata(safeHandle).CustomData;
        }
        

        /// <summary>
        /// Both parameters are dynamic, so the conversion to HFILE is resolved at run time. The
        /// metadata becomes CF_FS_METADATA through GetFileInfoStruct, and a null identity is sent
        /// as an empty buffer. No dehydrate ranges are passed (null, 0), and the returned update
        /// USN is not used.
        /// </summary>
        private static void UpdatePlaceholder(dynamic handle, dynamic meta)
        {
            HFILE hFile = handle;
            CF_FS_METADATA fsMetadata = GetFileInfoStruct(meta);
            byte[] fileIdentity = meta.FileIdentity ?? new byte[0];

            using var identity = new SafeHGlobalHandle(fileIdentity);
            long updateUsn = 0;

            CfUpdatePlaceholder(hFile, fsMetadata,
                identity.DangerousGetHandle(),
                (uint) identity.Size,
                null,
                0,
                CF_UPDATE_FLAGS.CF_UPDATE_FLAG_NONE,
                ref updateUsn,
                default).ThrowIfFailed();
        }

        private static FileSystemItemMetadata GetFileMetadata(dynamic safeHandle)
        {
            HFILE hFile = safeHandle;

            // The struct declares only the start of the identity, so 4096 bytes are added for the
            // variable-length identity that follows it. This matches the 4096-byte limit checked
            // in ValidateFileSystemItemMetadata.
            var infoSize = Marshal.SizeOf(typeof(CF_PLACEHOLDER_BASIC_INFO)) + 4096;
            var infoBuffer = Marshal.AllocHGlobal(infoSize);
            var basicSize = Marshal.SizeOf(typeof(FILE_BASIC_INFO));
            var basicBuffer = Marshal.AllocHGlobal(basicSize);

            try
            {
                CfGetPlaceholderInfo(hFile, CF_PLACEHOLDER_INFO_CLASS.CF_PLACEHOLDER_INFO_BASIC, infoBuffer, (uint) infoSize, out _)
                    .ThrowIfFailed();

                var info = (CF_PLACEHOLDER_BASIC_INFO) Marshal.PtrToStructure(infoBuffer, typeof(CF_PLACEHOLDER_BASIC_INFO));

                // The bytes are copied from the FileIdentity field's offset inside the buffer. A
                // zero length yields an empty array, not null.
                var fileIdentity = new byte[info.FileIdentityLength];

                if (fileIdentity.Length > 0)
                {
                    Marshal.Copy(
                        infoBuffer + Marshal.OffsetOf(typeof(CF_PLACEHOLDER_BASIC_INFO), "FileIdentity").ToInt32(),
                        fileIdentity,
                        0,
                        fileIdentity.Length);
                }

                // A failed read of attributes and times is raised as PlaceholderOperationException
                // carrying the last Win32 error.
                if (!GetFileInformationByHandleEx(hFile, FILE_INFO_BY_HANDLE_CLASS.FileBasicInfo, basicBuffer, (uint) basicSize))
                {
                    ProcessWin32Exception(new Win32Exception(Marshal.GetLastWin32Error()));
                }

                var basicInfo = (FILE_BASIC_INFO) Marshal.PtrToStructure(basicBuffer, typeof(FILE_BASIC_INFO));

                GetFileSizeEx(hFile, out var fileSize);

                // The returned metadata has no CustomData set; only the identity, attributes,
                // times and size are filled in.
                return new FileSystemItemMetadata
                {
                    Attributes = (FileAttributes) basicInfo.FileAttributes,
                    CreationTime = basicInfo.CreationTime.ToDateTime(),
                    FileSize = fileSize,
                    LastAccessTime = basicInfo.LastAccessTime.ToDateTime(),
                    LastWriteTime = basicInfo.LastWriteTime.ToDateTime(),
                    ChangeTime = basicInfo.ChangeTime.ToDateTime(),
                    FileIdentity = fileIdentity
                };
            }
            finally
            {
                // Both unmanaged buffers are freed on every path, including when ThrowIfFailed or
                // ProcessWin32Exception throws.
                Marshal.FreeHGlobal(infoBuffer);
                Marshal.FreeHGlobal(basicBuffer);
            }
        }

        /// <summary>
        /// Converts the item with its identity, then writes the identity and metadata back through
        /// UpdatePlaceholder. For a file with dehydrate set, it then drops the local content.
        /// Finally it applies the requested sync state.
        /// </summary>
        protected internal static void ConvertToPlaceholder(SafeHFILE safeHandle, FileSystemItemType itemType, byte[] itemId = null, byte[] customData = null, bool inSync = true, bool dehydrate = false)
        {
            // Directory custom data gets a trailing zero byte; for example, {1,2,3} becomes
            // {1,2,3,0}.
            if (customData != null && itemType == FileSystemItemType.Directory)
            {
                Array.Resize(ref customData, customData.Length + 1);
                customData[^1] = 0;
            }

            // Conversion always marks the item in sync; the requested inSync value is applied
            // later by SetInSync.
            var flags = CF_CONVERT_FLAGS.CF_CONVERT_FLAG_MARK_IN_SYNC;

            using var identity = new SafeHGlobalHandle(itemId ?? new byte[0]);

            var hr = CfConvertToPlaceholder(safeHandle, identity.DangerousGetHandle(),
                (uint) identity.Size,
                flags,
                out _,
                default);

            // A failed conversion throws PlaceholderOperationException built from
            // Marshal.GetLastWin32Error, so none of the later steps run.
            if (hr.Failed)
            {
                ProcessWin32Exception(new Win32Exception(Marshal.GetLastWin32Error()));
            }

            var meda = GetFileMetadata(safeHandle);
            meda.FileIdentity = itemId;
            meda.CustomData = customData;

            UpdatePlaceholder(safeHandle, meda);

            // Dehydration covers offset 0 through the FileSize read back just above. Directories
            // are never dehydrated.
            if (dehydrate && itemType == FileSystemItemType.File)
            {
                CfDehydratePlaceholder(safeHandle, 0, meda.FileSize, CF_DEHYDRATE_FLAGS.CF_DEHYDRATE_FLAG_NONE,
                    default).ThrowIfFailed();
            }

            SetInSync(safeHandle, inSync);
        }
        
        protected internal static void ConvertToPlaceholder(string userFileSystemPath, byte[] itemId = null,
            byte[] customData = null, bool inSync = true, bool dehydrate = false)
        {
            // Write access is requested because the item is converted and updated.
            // FILE_FLAG_OPEN_REPARSE_POINT opens the item itself rather than a reparse target, and
            // BACKUP_SEMANTICS allows directories.
            using var m_safeHandlePlaceholder = CreateFile(userFileSystemPath,
                Kernel32.FileAccess.GENERIC_READ | Kernel32.FileAccess.GENERIC_WRITE,
                FileShare.ReadWrite,
                null,
                FileMode.Open,
                FileFlagsAndAttributes.FILE_FLAG_BACKUP_SEMANTICS |
                FileFlagsAndAttributes.FILE_FLAG_OPEN_REPARSE_POINT,
                default);

            var fileAttributes = (int) File.GetAttributes(userFileSystemPath);

            // The type comes from the Directory attribute bit alone; anything else is treated as a
            // file.
            var fileSystemItemType = ((fileAttributes & (int) FileAttributes.Directory) ==
                                      (int) FileAttributes.Directory)
                ? FileSystemItemType.Directory
                : FileSystemItemType.File;

            ConvertToPlaceholder(m_safeHandlePlaceholder, fileSystemItemType, itemId, customData, inSync, dehydrate);
        }

        /// <summary>
        /// Neither public overload dehydrates. The bool-only one passes no identity and no custom
        /// data.
        /// </summary>
        public static void ConvertToPlaceholder(string userFileSystemPath, byte[] itemId = null, byte[] customData = null, bool inSync = true)
        {
            ConvertToPlaceholder(userFileSystemPath, itemId, customData, inSync, false);
        }
        public static void ConvertToPlaceholder(string userFileSystemPath,  bool inSync = true)
        {
            ConvertToPlaceholder(userFileSystemPath, null, null, inSync, false);
        }
        
        /// <summary>
        /// Turns the placeholder back into a regular item; a failing HRESULT throws through
        /// ThrowIfFailed.
        /// </summary>
        protected static void RevertPlaceholder(SafeHFILE safeHandle)
        {
            CfRevertPlaceholder(safeHandle, CF_REVERT_FLAGS.CF_REVERT_FLAG_NONE, default).ThrowIfFailed();
        }

        public void RevertPlaceholder()
        {
            using var handle = Path.GetSafeHandle();
            RevertPlaceholder(handle);
        }

        public static PlaceholderState GetState(SafeHFILE safeHandle)
        {
            // FileAttributeTagInfo holds the attributes and the reparse tag, which
            // CfGetPlaceholderStateFromFileInfo turns into state flags. A failed read returns
            // Invalid instead of throwing.
            var size = Marshal.SizeOf(typeof(FILE_ATTRIBUTE_TAG_INFO));
            var buffer = Marshal.AllocHGlobal(size);

            try
            {
                if (!GetFileInformationByHandleEx(safeHandle, FILE_INFO_BY_HANDLE_CLASS.FileAttributeTagInfo, buffer, (uint) size))
                {
                    return (PlaceholderState) CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_INVALID;
                }

                return (PlaceholderState) CfGetPlaceholderStateFromFileInfo(buffer, FILE_INFO_BY_HANDLE_CLASS.FileAttributeTagInfo);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        #endregion

        private static NTStatus WindowAPiErrorStatus()
        {
            return (NTStatus) Marshal.GetLastWin32Error();
        }
        
        internal static CF_FS_METADATA GetFileInfoStruct(IFileSystemItemMetadata meda)
        {
           // DateTime values are converted to FILETIME structs, and ChangeTime is filled from
           // LastWriteTime. Attribute bits are cast unchanged.
           return new CF_FS_METADATA
            {
                FileSize = meda.FileSize,
                BasicInfo = new FILE_BASIC_INFO
                {
                    CreationTime = meda.CreationTime.ToFileTimeStruct(),
                    LastAccessTime = meda.LastAccessTime.ToFileTimeStruct(),
                    LastWriteTime = meda.LastWriteTime.ToFileTimeStruct(),
                    ChangeTime = meda.LastWriteTime.ToFileTimeStruct(),
                    FileAttributes = (FileFlagsAndAttributes) meda.Attributes
                },
            };
        }

        /// <summary>
        /// Pins the identity array so its address stays fixed while the create info points to it.
        /// The caller gets the GCHandle and must free it after use, or the array stays pinned. A
        /// null identity gives length 0, and the placeholder is flagged in sync.
        /// </summary>
        internal static CF_PLACEHOLDER_CREATE_INFO CreateNew(IFileSystemItemMetadata meda, out GCHandle handle)
        {
            var fsMetadata = GetFileInfoStruct(meda);
            handle = GCHandle.Alloc(meda.FileIdentity, GCHandleType.Pinned);

            return new CF_PLACEHOLDER_CREATE_INFO
            {
                FileIdentity = handle.AddrOfPinnedObject(),
                FileIdentityLength = (uint) (meda.FileIdentity?.Length ?? 0),
                Flags = CF_PLACEHOLDER_CREATE_FLAGS.CF_PLACEHOLDER_CREATE_FLAG_MARK_IN_SYNC,
                FsMetadata = fsMetadata
            };
        }
        
        /// <summary>
        /// Requires metadata, an identity no longer than 4096 bytes, and non-empty custom data.
        /// Each failing check throws an exception naming the member that failed it.
        /// </summary>
        protected static void ValidateFileSystemItemMetadata(IFileSystemItemMetadata fileSystemItemMetadata)
        {
            if (fileSystemItemMetadata == null)
            {
                throw new NullReferenceException(nameof(fileSystemItemMetadata));
            }

            if (fileSystemItemMetadata.FileIdentity == null)
            {
                throw new InvalidOperationException(nameof(fileSystemItemMetadata.FileIdentity));
            }

            // The identity may be at most 4 KB (CF_PLACEHOLDER_MAX_FILE_IDENTITY_LENGTH); an empty
            // identity passes.
            if (fileSystemItemMetadata.FileIdentity.Length > 4096)
            {
                throw new InvalidOperationException(nameof(fileSystemItemMetadata.FileIdentity));
            }

            if (fileSystemItemMetadata.CustomData == null || fileSystemItemMetadata.CustomData.Length == 0)
            {
                throw new InvalidOperationException(nameof(fileSystemItemMetadata.CustomData));
            }
        }

        /// <summary>
        /// Always throws, so the code after a call to it does not run on the error path.
        /// </summary>
        protected static void ProcessWin32Exception(Win32Exception ex)
        {
            throw new PlaceholderOperationException(ex);
        }
        #endregion
    }
}
