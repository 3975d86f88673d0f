// Stand-in for the native DeviceInfo plugin: the values are read from this machine.
using System;

public class DeviceInfo
{
    public class Battery
    {
        /// <summary>
        /// Fixed at full and "Unknown" here, unlike the plugin, which reads the device's battery.
        /// </summary>
        public float level = 1;
        public string status = "Unknown";
    }

    public static readonly DeviceInfo info = new DeviceInfo();

    public string deviceName = Environment.MachineName;
    public string operatingSystem = Environment.OSVersion.ToString();
    public string processorType = System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
    public int processorFrequency = 0;
    public int processorCount = Environment.ProcessorCount;
    public long systemMemorySize = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024);
    public Battery battery = new Battery();
}
