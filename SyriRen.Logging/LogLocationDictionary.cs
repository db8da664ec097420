/*
 * Holds named directory paths that InitializeApplicationLogs hands to file-based log settings when
 * their full paths are calculated. The constructor seeds the executing assembly's directory, the
 * entry assembly's directory when there is one, and the temp directory. Add refuses null names and
 * values containing "$(", so every stored value is literal text. The other members forward to a
 * private string dictionary.
 */
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace SyriRen.Logging
{
    public class LogLocationDictionary
    {
        public LogLocationDictionary()
        {
            Assembly runningApplication = Assembly.GetExecutingAssembly();
            // GetEntryAssembly can return null, for example when managed code is started from an
            // unmanaged host, hence the guard below.
            Assembly mainApplication = Assembly.GetEntryAssembly();

            if (runningApplication != null)
            {
                Add("AssemblyPath", Path.GetDirectoryName(runningApplication.Location));
            }

            if (mainApplication != null)
            {
                Add("EntryAssemblyPath", Path.GetDirectoryName(mainApplication.Location));
            }

            // Path.GetTempPath ends with a directory separator, unlike the GetDirectoryName
            // results above.
            Add("TempDirectory", Path.GetTempPath());
        }

        #region Public methods and properties
        
        public IEqualityComparer<string> Comparer
        {
            get { return m_dictionary.Comparer; }
        }

        public int Count
        {
            get { return m_dictionary.Count; }
        }

        public string this[string key]
        { 
            // Throws KeyNotFoundException for a missing key. InitializeApplicationLogs reads
            // "ApplicationDirectory", which the constructor does not add, so callers supply it
            // themselves.
            get { return m_dictionary[key]; } 
        }

        public void Add(string name, string value)
        { 
            if (name == null) { throw new System.ArgumentException("null is not allowed as a location dictionary key");}
            // A null value is accepted; only non-null values are checked for the "$(" marker.
            if (value != null && value.Contains("$(")) { throw new System.ArgumentException("Variables such as $(Var) are not allowed for location dictionary values"); }
            // Dictionary.Add throws ArgumentException on a duplicate name, so replacing a seeded
            // entry needs Remove first.
            m_dictionary.Add(name, value); 
        }

        public void Clear() { m_dictionary.Clear(); }

        public bool ContainsKey(string key) { return m_dictionary.ContainsKey(key); }

        public bool ContainsValue(string value) { return m_dictionary.ContainsValue(value); }

        public Dictionary<string, string>.Enumerator GetEnumerator() { return m_dictionary.GetEnumerator(); }

        public bool Remove(string key) { return m_dictionary.Remove(key); }

        #endregion
        private Dictionary<string, string> m_dictionary = new Dictionary<string, string>();
    }

}
