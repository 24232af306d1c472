/*
 * Reads the machine UUID from WMI. It returns the first non-empty value found, or an empty string
 * when there is none or the query fails.
 */
namespace MileLio.Commons.UI.Util
{
	using System.Management;

    public static class HardwareInfo
    {
        public static string GetMachineUUID()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        string uuid = mo["UUID"]?.ToString();
                        if (!string.IsNullOrEmpty(uuid))
                            return uuid;
                    }
                }
            }
            catch
            {
                // Ignorar errores de WMI
            }
            // The empty string covers both an empty result and an exception.
            return string.Empty;
        }
    }
}
