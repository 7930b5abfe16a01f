using System;
using System.Net.NetworkInformation;

/// <summary>
/// Device helpers: fresh ids and the device's hardware address.
/// </summary>
public class PlatformUtility
{
    public static string GenerateGUID()
    {
        return Guid.NewGuid().ToString();
    }

    /// <summary>The first working network card's hardware address as hex digits; a device with
    /// none gets a fresh random id, so the result is never empty.</summary>
    public static string GetMacAddress()
    {
        try
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                string mac = nic.GetPhysicalAddress().ToString();
                if (!string.IsNullOrEmpty(mac) && mac.Trim('0').Length > 0)
                {
                    return mac;
                }
            }
        }
        catch (Exception)
        {
        }
        return Guid.NewGuid().ToString("N");
    }
}
