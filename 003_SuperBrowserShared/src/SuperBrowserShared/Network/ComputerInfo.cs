using System;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Facts about this computer.
    /// </summary>
    public class ComputerInfo
    {
        public string ComputerName { get; private set; }

        /// <summary>
        /// Takes the NetBIOS name from Environment.MachineName.
        /// </summary>
        public static ComputerInfo GetComputerInfoSigar()
        {
            return new ComputerInfo { ComputerName = Environment.MachineName };
        }
    }
}
