// Stand-in for WMI (System.Management), which throws NotImplementedException under Mono and
// can't be had here: it answers Win32_DiskDrive and Win32_PhysicalMedia from the disks under
// /sys/block, or under the folder that the environment variable WMI_SYS_BLOCK names.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private static readonly Regex Query = new Regex(
            @"^\s*SELECT\s+\*\s+FROM\s+(Win32_DiskDrive|Win32_PhysicalMedia)(?:\s+WHERE\s+(\w+)\s*(?:<>\s*null|=\s*'([^']*)'))?\s*$",
            RegexOptions.IgnoreCase);

        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match query = Query.Match(queryString);
            if (!query.Success)
            {
                throw new NotSupportedException("The WMI stand-in does not answer: " + queryString);
            }
            bool physicalMedia = query.Groups[1].Value.Equals("Win32_PhysicalMedia", StringComparison.OrdinalIgnoreCase);
            string folder = Environment.GetEnvironmentVariable("WMI_SYS_BLOCK") ?? "/sys/block";
            string[] disks = Directory.GetFileSystemEntries(folder)
                .Where(disk => Directory.Exists(Path.Combine(disk, "device")))
                .OrderBy(disk => disk, StringComparer.Ordinal).ToArray();
            ManagementObjectCollection found = new ManagementObjectCollection();
            for (int index = 0; index < disks.Length; index++)
            {
                string name = @"\\.\PHYSICALDRIVE" + index;
                ManagementObject disk = new ManagementObject();
                disk.Properties["SerialNumber"] = Read(disks[index], "serial") ?? Read(disks[index], "device/serial") ?? "";
                if (physicalMedia)
                {
                    disk.Properties["Tag"] = name;
                }
                else
                {
                    disk.Properties["Index"] = (uint)index;
                    disk.Properties["Name"] = name;
                    disk.Properties["MediaType"] = Read(disks[index], "removable") == "1" ? "Removable Media" : "Fixed hard disk media";
                }
                if (!query.Groups[2].Success || (query.Groups[3].Success
                    ? string.Equals(disk[query.Groups[2].Value] as string, query.Groups[3].Value, StringComparison.OrdinalIgnoreCase)
                    : disk[query.Groups[2].Value] != null))
                {
                    found.Add(disk);
                }
            }
            return found;
        }

        private static string Read(string disk, string file)
        {
            string path = Path.Combine(disk, file);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObject
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            // Only the properties set above exist: reading any other, such as Model or Size,
            // throws KeyNotFoundException here, while a real WMI object carries them.
            get { return Properties[propertyName]; }
        }
    }
}
