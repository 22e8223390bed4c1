
/*
 * Holds one drive's name or root path, total size, free space and a WelvoZoUsed figure as plain
 * settable values. DiskPath, DiskSize and DiskFreeSpace are aliases that read and write the same
 * fields as DiskName, Size and FreeSpace, so either naming fills one object.
 */
namespace SuperBrowserShared.Model.EnvironmentCheck
{
    public class DiskInfo
    {
        private string diskName;
        private long size;
        private long freeSpace;
        private long welvoZoUsed;

        /// <summary>
        /// Leaves the name null and every size at zero, for filling through the properties.
        /// </summary>
        public DiskInfo()
        {
        }

        /// <summary>
        /// Stores the path as the name, and leaves WelvoZoUsed at zero.
        /// </summary>
        public DiskInfo(string diskPath, long diskSize, long diskFreeSpace)
        {
            this.diskName = diskPath;
            this.size = diskSize;
            this.freeSpace = diskFreeSpace;
        }

        /// <summary>
        /// The drive's root path, as WMIHelper names DiskName (and DiskSize, DiskFreeSpace below).
        /// </summary>
        public string DiskPath { get { return DiskName; } set { DiskName = value; } }
        /// <summary>
        /// Setting DiskSize changes Size too, since both use the size field.
        /// </summary>
        public long DiskSize { get { return Size; } set { Size = value; } }
        public long DiskFreeSpace { get { return FreeSpace; } set { FreeSpace = value; } }


        public string DiskName
        {
            get
            {
                return this.diskName;
            }
            set
            {
                this.diskName = value;
            }
        }


        public long Size
        {
            get
            {
                return this.size;
            }
            set
            {
                this.size = value;
            }
        }


        public long FreeSpace
        {
            get
            {
                return this.freeSpace;
            }
            set
            {
                this.freeSpace = value;
            }
        }


        /// <summary>
        /// Neither constructor sets this, so it stays zero until it is assigned.
        /// </summary>
        public long WelvoZoUsed
        {
            get
            {
                return this.welvoZoUsed;
            }
            set
            {
                this.welvoZoUsed = value;
            }
        }
    }
}
