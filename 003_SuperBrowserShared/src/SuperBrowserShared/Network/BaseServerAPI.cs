/*
 * Keeps process-wide static machine details for server calls: SetMachineString stores a value that
 * MachineString returns later, MachineName asks ComputerInfo on each read, and MachineStringNew
 * and Language always return empty strings.
 */
#pragma warning disable CS0436 // 类型与继承的类型重名
#pragma warning disable CS0433 // 类型已存在

namespace SuperBrowserShared.Network
{
    public class BaseServerAPI
    {
        /// <summary>
        /// Shared by every caller and null until SetMachineString runs, so MachineString returns
        /// null if read first.
        /// </summary>
        private static string _MachineString;

        /// <summary>
        /// Key that wraps V100 session keys (a placeholder value).
        /// </summary>
        public static readonly string TEA_KEY = "sb-tea-key-16byt";

        public static void SetMachineString(string machine_string)
        {
            _MachineString = machine_string;
        }

        public static string MachineString
        {
            
            get
            {
                return _MachineString;
            }
        }

        public static string MachineStringNew
        {
            get
            {
                return "";
            }
        }

        public static string MachineName
        {
            get
            {
                // Queried on every read; the result is not cached.
                var computerInfo = ComputerInfo.GetComputerInfoSigar();
                return computerInfo.ComputerName.ToString();
            }
        }

        public static string Language
        {
            get
            {
                return "";
            }
        }
    }
}
