
namespace SuperBrowserShared.Model.EnvironmentCheck
{
    /// <summary>
    /// Holds one drive's name, capacity, free space and the client's own usage, each set and read
    /// as given.
    /// </summary>
    public class DiskInfo
    {
        private string diskName;
        private long size;
        private long freeSpace;
        private long welvoZoUsed;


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
        /// The client's own usage on this drive, kept beside Size and FreeSpace so a caller can
        /// show it as its share of the total.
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
