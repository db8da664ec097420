/*
 * Exports a registry key and all keys beneath it into an XmlDocument of namespaced elements. The
 * document has a Registry root with a version attribute, one Key element per key, and one Value
 * element per value that records its name, kind and text. The public overloads open or take the
 * starting key and build the root. AddKeyToRegistryXmlDocument then writes a Key element and its
 * values, and recurses through AddSubKeysToRegistryXmlDocument for each sub-key. A value or
 * sub-key that cannot be read is logged and skipped, so the export goes on with a partial tree.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using SyriRen.Logging;

namespace SyriRen.Werks.Utilities
{
    public class RegistryHelpers
    {
        private RegistryHelpers()
        {
        }

        // A Unified Windows Registry XML Document Format
        private const string _registryXmlFileNamespaceUri = @"urn:syriren.com:registry";
        /// <summary>
        /// Every element is created in the namespace with this prefix, so the output reads
        /// r:Registry, r:Key and r:Value.
        /// </summary>
        private const string _registryXmlFileNamespacePrefix = @"r";
        private const string _registryXmlRootElementLocalName = @"Registry";
        private const string _registryXmlKeyElementLocalName = @"Key";
        private const string _registryXmlValueElementLocalName = @"Value";

        public static XmlDocument SaveRegistryBranchAsXml(RegistryKey parentKey, string registryKeyPath)
        {
            // Opened read-only; ReadSubTree lets sub-keys opened beneath it keep read access. The
            // key is disposed once the document is built, since the document holds only text.
            using(RegistryKey registryKey = parentKey.OpenSubKey(registryKeyPath, RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.ExecuteKey))
            {
                return SaveRegistryBranchAsXml(registryKey);
            }
        }

        public static XmlDocument SaveRegistryBranchAsXml(RegistryKey registryKey)
        {
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            // <?xml version="1.0" encoding="utf-8" ?> 
            XmlDeclaration declaration = document.CreateXmlDeclaration("1.0", "utf-8", null);
            // 
            // <Registry version="1.0">
            XmlElement rootElement = document.CreateElement(_registryXmlFileNamespacePrefix, _registryXmlRootElementLocalName, _registryXmlFileNamespaceUri);
            rootElement.SetAttribute("version", "1.0");
            // DocumentElement is still null here, so the declaration goes in as the first child
            // and the root is appended after it.
            document.InsertBefore(declaration, document.DocumentElement);
            document.AppendChild(rootElement);
            //    <Key name="HKEY_LOCAL_MACHINE\SOFTWARE\Syriren">
            AddKeyToRegistryXmlDocument(document, rootElement, registryKey, registryKey.Name);
            //  </Key>
            // </Registry>
            return document;
        }

        /// <summary>
        /// The top key's name attribute is its full path, while each sub-key's name is only
        /// relative, so a key's full path is the chain of its Key ancestors' names. Values are
        /// written before sub-keys, so Value children come ahead of nested Key children.
        /// </summary>
        private static void AddKeyToRegistryXmlDocument(XmlDocument document, XmlElement parentElement, RegistryKey key, string keyName)
        {
            XmlElement keyElement = document.CreateElement(_registryXmlFileNamespacePrefix, _registryXmlKeyElementLocalName, _registryXmlFileNamespaceUri);
            keyElement.SetAttribute("name", keyName);
            parentElement.AppendChild(keyElement);
            AddKeyValuesToRegistryXmlDocument(document, keyElement, key);
            AddSubKeysToRegistryXmlDocument(document, keyElement, key);
        }

        private static void AddSubKeysToRegistryXmlDocument(XmlDocument document, XmlElement parentElement, RegistryKey key)
        {
            // The outer try covers failure to list the sub-keys. The inner one skips a single
            // sub-key that cannot be opened or read and keeps its siblings.
            try
            {
                foreach(string subKeyName in key.GetSubKeyNames())
                {
                    try
                    {
                        using(RegistryKey subKey = key.OpenSubKey(subKeyName, RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.ExecuteKey))
                        {
                            AddKeyToRegistryXmlDocument(document, parentElement, subKey, subKeyName);
                        }
                    }
                    catch(Exception e)
                    {
                        G.WerksEventLog.Write(LogLevel.Alert, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} adding sub-key '{2}\\{3}':\r\n{4}",
                            MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, key.Name, subKeyName, e));
                    }
                }
            }
            catch(Exception e)
            {
                G.WerksEventLog.Write(LogLevel.Alert, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} adding sub-keys of {2}: {3}",
                        MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, key.Name, e));
            }
        }

        private static void AddKeyValuesToRegistryXmlDocument(XmlDocument document, XmlElement keyElement, RegistryKey key)
        {
            try
            {
                foreach (string valueName in key.GetValueNames())
                {
                    try
                    {
                        // The element is appended before the value is read, so if reading throws,
                        // a Value element with only its name, and possibly its type, remains.
                        XmlElement valueElement = document.CreateElement(_registryXmlFileNamespacePrefix, _registryXmlValueElementLocalName, _registryXmlFileNamespaceUri);
                        valueElement.SetAttribute("name", valueName);
                        keyElement.AppendChild(valueElement);
                        RegistryValueKind valueKind = key.GetValueKind(valueName);
                        valueElement.SetAttribute("type", valueKind.ToString());
                        string retrievedValue = string.Empty;
                        switch(valueKind)
                        {
                            case RegistryValueKind.Binary:
                                byte[] bytes = (byte[])key.GetValue(valueName);
                                // The byte array is passed to G.ConvertToBinHex and its string
                                // result is stored.
                                retrievedValue = G.ConvertToBinHex(bytes);
                                break;
                            case RegistryValueKind.ExpandString:
                                // DoNotExpandEnvironmentNames keeps %VAR% references as stored
                                // instead of expanding them for this machine.
                                retrievedValue = (string)key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                                break;
                            case RegistryValueKind.MultiString:
                                string[] multiStrings = (string[])key.GetValue(valueName);
                                StringBuilder sb = new StringBuilder();
                                // Entries are joined with commas and their count is stored
                                // separately, because a comma inside an entry makes the joined
                                // text ambiguous: {"a","b,c"} becomes "a,b,c" with valueCount 2.
                                if(multiStrings != null)
                                {
                                    valueElement.SetAttribute("valueCount", multiStrings.GetLength(0).ToString(CultureInfo.InvariantCulture));
                                    foreach(string string1 in multiStrings)
                                    {
                                        if(sb.Length > 0)
                                            sb.Append(@",");
                                        sb.Append(string1);
                                    }
                                }
                                retrievedValue = sb.ToString();
                                break;
                            case RegistryValueKind.Unknown:
                            case RegistryValueKind.String:
                            case RegistryValueKind.DWord:
                            case RegistryValueKind.QWord:
                            // DWord and QWord come back as int and long and are written in
                            // decimal; strings are written as they are.
                            default: // RegistryValueKind.None == -1
                                retrievedValue = key.GetValue(valueName).ToString();
                                break;
                        }
                        // if the value has embedded zeros, discard the 0 and anything that follows.
                        if(retrievedValue.Contains("\0"))
                        {
                            // XML cannot hold NUL characters, so the text is cut at the first NUL
                            // and marked. Split with a count of 2 stops after that NUL, so
                            // "abc\0def" becomes "abc {binary}".
                            retrievedValue = (retrievedValue.Split(new[] { '\0' }, 2))[0] + " {binary}";
                        }
                        valueElement.SetAttribute("value", retrievedValue);
                    }
                    catch(Exception e)
                    {
                        G.WerksEventLog.Write(LogLevel.Alert, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1} reading value '{2}' in '{3}':\r\n{4}",
                            MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, valueName, key.Name, e));
                    }
                }
            }
            catch(Exception e)
            {
                // Reached when the value names cannot be listed; the Key element then has no Value
                // children but its sub-keys are still added.
                G.WerksEventLog.Write(LogLevel.Alert, string.Format(CultureInfo.InvariantCulture, "Unexpected exception in {0}.{1}: {2}",
                            MethodBase.GetCurrentMethod().DeclaringType.FullName, MethodBase.GetCurrentMethod().Name, e));
            }
        }
    }
}
