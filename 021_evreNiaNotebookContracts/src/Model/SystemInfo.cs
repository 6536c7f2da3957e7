/*
 * Operating system name, version string and display version, each kept as a plain string.
 */
namespace evreNia.Notebook.Contracts.Model
{
    public class SystemInfo
    {
        public string SystemName { get; set; }

        public string SystemVersions { get; set; }

        public string DisplayVersion { get; set; }
    }
}
