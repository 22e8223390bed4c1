/*
 * Base for operation contexts that describe one Cloud Files callback. It keeps the callback info
 * and the engine for subclasses. It exposes process info, priority hint, item identity, file id
 * and file size through getters over private fields. Only FileId and FileSize have private setters
 * that store their value.
 */
using System;
using System.Runtime.CompilerServices;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.FileSystem;
using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    internal partial class WindowsOperationContext : IWindowsOperationContext
    {
        private IntPtr processInfo;
        private byte priorityHint;
        private byte[] itemId;
        private long fileId;
        private long fileSize;

        /// <summary>
        /// Stored as passed at construction and readonly afterwards. Subclasses read the callback's
        /// fields from it.
        /// </summary>
        protected readonly CF_CALLBACK_INFO callback;
        protected readonly Engine engine;

        public IntPtr ProcessInfo {
            get {
                return this.processInfo;
            }
            private set {
            }    
        }
        public byte PriorityHint {
            get {
                return this.priorityHint;
            }
            private set {
            }
        }

        public byte[] ItemId {
            get {
                return this.itemId;
            }
            private set {
            }
        }

        public long FileId {
            get {
                return this.fileId;
            }
            private set {
                this.fileId = value;
            }
        }
        public long FileSize {
            get {
                return this.fileSize;
            }
            private set {
                this.fileSize = value;
            }

        }

        internal WindowsOperationContext(CF_CALLBACK_INFO callback, Engine engine, FileMetadataInfo meta)
        {
            this.callback = callback; 
            this.engine = engine;
        }
    }
}
