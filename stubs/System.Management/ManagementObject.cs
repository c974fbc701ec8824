// Stand-in for WMI (System.Management), which is Windows' own: Mono's throws NotImplementedException
// at ManagementObject.Properties. It holds only what Installer1 calls. The VolumeSerialNumber of a
// logical disk is read from this machine: the first 8 hex digits of /etc/machine-id, upper-case,
// as Windows prints a volume serial.
using System;
using System.IO;

namespace System.Management
{
    public class ManagementObject
    {
        private string m_sPath;

        public ManagementObject(string path)
        {
            m_sPath = path;
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(m_sPath); }
        }
    }

    public class PropertyDataCollection
    {
        private string m_sPath;

        internal PropertyDataCollection(string sPath)
        {
            m_sPath = sPath;
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!m_sPath.StartsWith("Win32_LogicalDisk=", StringComparison.OrdinalIgnoreCase) ||
                    !string.Equals(propertyName, "VolumeSerialNumber", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException(m_sPath + "." + propertyName + " is not in this stand-in.");
                return new PropertyData(File.ReadAllText("/etc/machine-id").Trim().Substring(0, 8).ToUpperInvariant());
            }
        }
    }

    public class PropertyData
    {
        private object m_value;

        internal PropertyData(object value)
        {
            m_value = value;
        }

        public object Value
        {
            get { return m_value; }
        }
    }
}
