// Stand-in for the framework's System.Management (WMI) with only the members that PrinterSupport
// calls; the printers come from the file that Printers.cs reads.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace System.Management
{
    public enum ImpersonationLevel
    {
        Impersonate
    }

    public class ConnectionOptions
    {
        public ImpersonationLevel Impersonation { get; set; }
    }

    public class ManagementScope
    {
        /// <summary>
        /// The path and options are ignored, so every scope reads the same printers file, whereas
        /// the real ManagementScope connects to the named WMI namespace.
        /// </summary>
        public ManagementScope(string path, ConnectionOptions options)
        {
        }

        /// <summary>
        /// Nothing to connect to: every query reads the printers file.
        /// </summary>
        public void Connect()
        {
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; private set; }
    }

    public class ManagementObjectSearcher
    {
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ObjectQuery query)
        {
            this.query = query;
        }

        /// <summary>
        /// Answers "SELECT * FROM Win32_Printer", the only class this stand-in holds.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            if (!query.QueryString.EndsWith("FROM Win32_Printer", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Only Win32_Printer is stood in for: " + query.QueryString);
            return new ManagementObjectCollection(Printers.Read());
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>();

        public Dictionary<string, PropertyData> Properties
        {
            get { return properties; }
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName].Value; }
        }
    }

    public class ManagementObject : ManagementBaseObject, IDisposable
    {
        private readonly string deviceId;

        /// <summary>
        /// Binds to the printer whose escaped key the path names, as in
        /// win32_printer.DeviceId='\\\\srv\\P\'1'.
        /// </summary>
        public ManagementObject(string path)
        {
            string key = path.Substring(path.IndexOf('\'') + 1, path.LastIndexOf('\'') - path.IndexOf('\'') - 1);
            StringBuilder id = new StringBuilder();
            for (int i = 0; i < key.Length; i++)
                id.Append(key[i] == '\\' ? key[++i] : key[i]);
            deviceId = id.ToString();
        }

        internal ManagementObject(string name, bool isDefault)
        {
            deviceId = name;
            Properties.Add("Name", new PropertyData(name));
            Properties.Add("Default", new PropertyData(isDefault));
        }

        /// <summary>
        /// Win32_Printer.SetDefaultPrinter: returns 0 in ReturnValue, or throws when the printer
        /// is not there.
        /// </summary>
        public ManagementBaseObject InvokeMethod(string methodName, object inParameters, object options)
        {
            if (methodName != "SetDefaultPrinter")
                throw new NotSupportedException("Only SetDefaultPrinter is stood in for: " + methodName);
            Printers.SetDefault(deviceId);
            ManagementBaseObject outParameters = new ManagementBaseObject();
            outParameters.Properties.Add("ReturnValue", new PropertyData(0u));
            return outParameters;
        }

        public void Dispose()
        {
        }
    }
}
