using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using VirtualFile.Helper;
using VirtualFile.Windows.Context;
using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Placeholder
{
    public class PlaceholderFile : PlaceholderItem
    {
        /// <summary>
        /// Name of the property holding the item's update sequence number.
        /// </summary>
        public const string UsnPropertyName = "Usn";

        /// <summary>
        /// An existing file, or one to be created by CreateAll.
        /// </summary>
        public PlaceholderFile(string path) : base(path, toCreate: !System.IO.File.Exists(path))
        {
        }

        /// <summary>
        /// Creates the items as placeholders under the folder, then stores their properties.
        /// </summary>
        public static void CreateAll(string userFileSystemPath, IPlaceholderFile[] items)
        {
            if (items == null || items.Length == 0)
                return;

            var infos = new CF_PLACEHOLDER_CREATE_INFO[items.Length];
            var pins = new List<GCHandle>();
            try
            {
                unsafe
                {
                    for (var i = 0; i < items.Length; i++)
                    {
                        var item = items[i];
                        var name = GCHandle.Alloc((item.RelativePath + "\0").ToCharArray(), GCHandleType.Pinned);
                        pins.Add(name);
                        var id = item.ItemId ?? System.Text.Encoding.Unicode.GetBytes(item.RelativePath);
                        var identity = GCHandle.Alloc(id, GCHandleType.Pinned);
                        pins.Add(identity);

                        infos[i].RelativeFileName = (char*)name.AddrOfPinnedObject();
                        infos[i].FileIdentity = identity.AddrOfPinnedObject();
                        infos[i].FileIdentityLength = (uint)id.Length;
                        infos[i].Flags = CF_PLACEHOLDER_CREATE_FLAGS.CF_PLACEHOLDER_CREATE_FLAG_MARK_IN_SYNC;
                        infos[i].FsMetadata.FileSize = item.FileSize;
                        infos[i].FsMetadata.BasicInfo.AttributesAsFileAttributes = item.FileAttributes;
                        infos[i].FsMetadata.BasicInfo.CreationTime = item.CreationTime.ToFileTimeOffset().ToFileTime();
                        infos[i].FsMetadata.BasicInfo.LastAccessTime = item.LastAccessTime.ToFileTimeOffset().ToFileTime();
                        infos[i].FsMetadata.BasicInfo.LastWriteTime = item.LastWriteTime.ToFileTimeOffset().ToFileTime();
                        infos[i].FsMetadata.BasicInfo.ChangeTime = item.LastWriteTime.ToFileTimeOffset().ToFileTime();
                    }
                }

                CfCreatePlaceholders(userFileSystemPath, infos, (uint)infos.Length, CF_CREATE_FLAGS.CF_CREATE_FLAG_NONE, out _)
                    .ThrowIfFailed();
            }
            finally
            {
                foreach (var pin in pins)
                    pin.Free();
            }

            for (var i = 0; i < items.Length; i++)
            {
                if (infos[i].Result.Failed)
                    continue;
                var created = new PlaceholderItem(System.IO.Path.Combine(userFileSystemPath, items[i].RelativePath));
                var usn = items[i][UsnPropertyName];
                if (usn != null)
                    created[UsnPropertyName] = usn;
            }
        }

        /// <summary>
        /// Deletes the item (a folder with its content) and the properties kept for it.
        /// </summary>
        public static void Delete(string userFileSystemPath)
        {
            FileHelper.Delete(userFileSystemPath);
            ForgetProperties(userFileSystemPath);
        }

        /// <summary>
        /// True while a filter request (a transfer) is open for this file.
        /// </summary>
        public bool TestForSynchronizationRequirements()
        {
            return ResultContext.IsInTransfer(Path);
        }

        /// <summary>
        /// Ends the open filter request for this file with the given status.
        /// </summary>
        public void Cancel(UnityWrapper.NtStatus status)
        {
            ResultContext.CancelTransfer(Path, (uint)status);
        }
    }
}
