/*
 * Checks the SyriRen assembly's resources by reflection and by reading the program's source tree.
 * One test reads every static non-public property of each class that has a static ResourceManager
 * property. Another opens every manifest resource and checks it according to its extension. A
 * third looks for a fixed list of names, then checks the image strip and the firewall data's first
 * section. The last scans the .cs files for uses of resource strings, counts the format arguments
 * each use passes (ArgumentsPassed, which walks back with NameBefore and splits with
 * SplitArguments), and compares that count with the string's {n} placeholders.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace SyriRen.Tests
{
    /// <summary>
    /// The program's resources: every strongly typed resource property finds its value, and every
    /// embedded file the code loads by name is there and reads as what the code makes of it.
    /// </summary>
    public class ResourcesTests
    {
        /// <summary>
        /// Loaded once by name for the whole class; every test but the source scan reads this
        /// assembly.
        /// </summary>
        private static readonly Assembly Program = Assembly.Load("SyriRen");

        [Fact]
        public void EveryResourcePropertyFindsItsValue()
        {
            // Resource classes are recognised by their static non-public ResourceManager property,
            // not by their name, so the class generated for any .resx in the assembly is included.
            var classes = Program.GetTypes().Where(t => t.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.NonPublic) != null).ToList();
            // Makes sure the filter found something: the main Resources class must be among the
            // classes found.
            Assert.Contains(classes, t => t.FullName == "SyriRen.Werks.Properties.Resources");
            foreach (var property in classes.SelectMany(t => t.GetProperties(BindingFlags.Static | BindingFlags.NonPublic)))
            {
                // These two are the class's plumbing rather than resource entries: ResourceManager
                // returns the manager itself, and Culture stays null unless it has been set.
                if (property.Name == "ResourceManager" || property.Name == "Culture")
                {
                    continue;
                }
                object value = property.GetValue(null);
                // A string must be non-empty. Any other value (image, icon, stream) must be an
                // instance of the property's declared type, which also fails on null because
                // IsInstanceOfType(null) is false. The message names the failing Class.Property.
                Assert.True(value is string ? ((string)value).Length > 0 : property.PropertyType.IsInstanceOfType(value), property.DeclaringType.Name + "." + property.Name);
            }
        }

        [Fact]
        public void EveryEmbeddedResourceReads()
        {
            // Each manifest resource is opened in turn and checked as the kind its extension
            // names; the using disposes the stream before the next resource.
            foreach (string name in Program.GetManifestResourceNames())
            {
                using (Stream stream = Program.GetManifestResourceStream(name))
                {
                    switch (Path.GetExtension(name))
                    {
                        case ".resources":
                            // Cuts the 10-character ".resources" suffix to get the base name the
                            // ResourceManager expects; "X.Resources.resources" becomes
                            // "X.Resources". With createIfNotExists and tryParents both true, the
                            // neutral set is loaded for the invariant culture. The stream opened
                            // above is not read in this case.
                            var set = new ResourceManager(name.Substring(0, name.Length - 10), Program).GetResourceSet(CultureInfo.InvariantCulture, true, true);
                            foreach (DictionaryEntry entry in set)
                            {
                                Assert.NotNull(entry.Value);
                            }
                            break;
                        case ".png":
                        case ".bmp":
                            // Constructing a Bitmap throws on data it cannot decode; the width
                            // check also puts the resource name in the failure message.
                            Assert.True(new Bitmap(stream).Width > 0, name);
                            break;
                        case ".ico":
                            // Asks the icon for its 16x16 image, and the returned width must be
                            // 16.
                            Assert.Equal(16, new Icon(stream, new Size(16, 16)).Width);
                            break;
                        case ".wav":
                            // Only the first four bytes are read; a WAV file begins with the ASCII
                            // characters RIFF.
                            Assert.Equal("RIFF", new string(new BinaryReader(stream).ReadChars(4)));
                            break;
                        default:
                            // Any other extension is taken to be XML, and Load throws on malformed
                            // content, so a new kind of resource needs its own case above.
                            new XmlDocument().Load(stream);
                            break;
                    }
                }
            }
        }

        [Fact]
        public void FilesTheProgramLoadsByNameAreThere()
        {
            // Manifest names are the project's default namespace followed by the file's folder
            // path joined with dots, so moving or renaming one of these files changes the name
            // that has to be listed here.
            string[] names =
            {
                "SyriRen.Werks.Images.Notifications.GeneralNotification.png",
                "SyriRen.Werks.Images.Notifications.IndoorMotionDetectedNotification.png",
                "SyriRen.Werks.Images.Notifications.IndoorNotification.png",
                "SyriRen.Werks.Images.Notifications.OutdoorMotionDetectedNotification.png",
                "SyriRen.Werks.Images.Notifications.OutdoorNotification.png",
                "SyriRen.Werks.Images.SplashScreen.png",
                "SyriRen.Werks.Icons.CommandCenterIcon.ico",
                "SyriRen.Werks.Icons.CommandCenterIconDim.ico",
                "SyriRen.Werks.Sounds.Alert.wav",
                "SyriRen.Werks.Configuration.FirewallData.xml",
                "SyriRen.Werks.Configuration.Urls.xml",
                "SyriRen.Werks.Configuration.GraphicsAdapters.xml",
                "SyriRen.Werks.Configuration.EmailServers.xml",
                "SyriRen.Werks.Scheduler.CommanderSchedulerTheme.xml",
                "SyriRen.Werks.Controls.CommanderTheme-Calendar.xml",
            };
            // Except leaves the listed names that the assembly lacks, so the failure output shows
            // exactly which ones are missing.
            Assert.Empty(names.Except(Program.GetManifestResourceNames()));

            // The diagnostics summary cuts the strip into its four 16x16 status images.
            using (var strip = new Bitmap(Program.GetManifestResourceStream("SyriRen.Werks.Images.DiagnosticsSummaryImageList.bmp")))
            using (var images = new ImageList())
            {
                // AddStrip cuts the bitmap into images of the list's ImageSize, which defaults to
                // 16x16; a strip 64 pixels wide therefore gives the four images expected.
                images.Images.AddStrip(strip);
                Assert.Equal(4, images.Images.Count);
            }

            // The firewall test reads the section of the UI language, falling back to en-US.
            var firewallData = new XmlDocument();
            firewallData.Load(Program.GetManifestResourceStream("SyriRen.Werks.Configuration.FirewallData.xml"));
            // The root's first child must be the en-US section; the attribute is looked up by its
            // qualified name "xml:lang".
            Assert.Equal("en-US", ((XmlElement)firewallData.DocumentElement.FirstChild).GetAttribute("xml:lang"));
        }
            /// <summary>
        /// Resource strings that reach string.Format through a variable, with the argument count of that call.
        /// </summary>
        private static readonly string[][] FormattedThroughAVariable =
        {
            new[] { "LongCameraNameFromCameraNumber", "1" },                                      // VideoSearchHandler.CameraNameFromNumber
            new[] { "MainStartup_ScreenResolutionWarning_OneDisplay_Message", "2" },              // MainStartup: format
            new[] { "MainStartup_ScreenResolutionWarning_MultipleDisplays_Message", "2" },
            new[] { "MainStartup_ScreenResolutionWarning_MultipleDisplaysSingleWarning_Message", "2" },
            new[] { "Site_Claim_NoCameraSite_HideCreateSite", "5" },                              // DormeRaManager: message
            new[] { "Site_Claim_NoCameraSite_ShowCreateSite", "5" },
            new[] { "Site_Claim_DifferentServiceConfigUrl_HideCreateSite", "5" },
            new[] { "Site_Claim_DifferentServiceConfigUrl_ShowCreateSite", "5" },
            new[] { "Site_Claim_SameAccountDifferentSite_HideCreateSite", "5" },
            new[] { "Site_Claim_SameAccountDifferentSite_ShowCreateSite", "5" },
        };

        /// <summary>
        /// Every use of a resource string in the program's source passes what its placeholders take: the
        /// arguments after it in a call named ...Format, or none where it is shown or passed on as it is. A
        /// string with placeholders needs an argument for each; arguments given to a string need one of its
        /// placeholders at least, or they are dropped.
        /// </summary>
        [Fact]
        public void EveryResourceStringTakesTheArgumentsItsCallersPass()
        {
            // CallerFilePath records this file's path at compile time. Two levels up from its
            // folder (tests/SyriRen.Tests) is the root that holds the projects' source folders, so
            // the test needs the sources at that path on the machine running it.
            string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ThisFile()), "..", ".."));
            // Faults are gathered rather than asserted one at a time, so a single run reports
            // every mismatch.
            var faults = new System.Collections.Generic.List<string>();
            // Each assembly is paired with the source folders, relative to root, that are searched
            // for uses of its resource classes.
            foreach (var assembly in new[] { new { Name = "SyriRen", Sources = new[] { "SyriRen" } }, new { Name = "SyriRen.Werks.XMPP", Sources = new[] { "SyriRen.Werks.XMPP" } } })
            {
                var classes = Assembly.Load(assembly.Name).GetTypes().Where(t => t.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.NonPublic) != null).ToList();
                // Matches Class.Member for every resource class name, with an optional My before
                // the class name. Group 1 is the class and group 2 the member, so
                // "MyResources.Foo" and "Resources . Foo" both give the key "Resources.Foo".
                var use = new Regex(@"\b(?:My)?(" + string.Join("|", classes.Select(t => t.Name)) + @")\s*\.\s*(\w+)\b");
                // Every .cs file under the folders is searched recursively; its text is read once
                // and kept with each match so the call around the match can be parsed.
                var uses = assembly.Sources.SelectMany(folder => Directory.GetFiles(Path.Combine(root, folder), "*.cs", SearchOption.AllDirectories))
                    .SelectMany(file => { string source = File.ReadAllText(file); return use.Matches(source).Cast<Match>().Select(match => new { File = file, Source = source, Match = match }); })
                    .Where(u => u.Source.IndexOf("//", u.Source.LastIndexOf('\n', u.Match.Index) + 1, u.Match.Index - u.Source.LastIndexOf('\n', u.Match.Index) - 1) < 0)
                    .ToLookup(u => u.Match.Groups[1].Value + "." + u.Match.Groups[2].Value);
                // Only string-typed properties are checked, since only text has placeholders.
                foreach (var property in classes.SelectMany(t => t.GetProperties(BindingFlags.Static | BindingFlags.NonPublic)).Where(p => p.PropertyType == typeof(string) && p.Name != "Culture"))
                {
                    string text = (string)property.GetValue(null);
                    // "{{" is removed first so escaped braces are not read as placeholders.
                    // "Camera {0} of {1}" gives [0, 1], while "{{0}}" becomes "0}}" and gives
                    // none. "{0,5}" and "{0:N}" are still read as 0.
                    var placeholders = Regex.Matches(text.Replace("{{", ""), @"\{(\d+)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
                    foreach (var u in uses[property.DeclaringType.Name + "." + property.Name])
                    {
                        // The count comes from the call that surrounds this use in the source; it
                        // is 0 when the use is not the format argument of a ...Format call.
                        int arguments = ArgumentsPassed(u.Source, u.Match.Index);
                        if (arguments == 0)
                        {
                            // For a use not passed directly as a format, the count listed in
                            // FormattedThroughAVariable is used; FirstOrDefault gives 0 for names
                            // not listed, which means the string is shown as it is.
                            arguments = FormattedThroughAVariable.Where(v => v[0] == property.Name).Select(v => int.Parse(v[1])).FirstOrDefault();
                        }
                        // A fault is either a placeholder index at or beyond the argument count
                        // ("{2}" with 2 arguments), or arguments given to a string with no
                        // placeholders. Repeated indexes are fine: "{0} {0}" with one argument
                        // passes.
                        if (placeholders.Any(i => i >= arguments) || (arguments > 0 && placeholders.Count == 0))
                        {
                            // The location is the file path relative to root plus a line number,
                            // which is the count of newlines before the match plus one.
                            faults.Add(string.Format("{0}.{1} \"{2}\" gets {3} argument(s) at {4}:{5}", property.DeclaringType.Name, property.Name, text,
                                arguments, u.File.Substring(root.Length), u.Source.Take(u.Match.Index).Count(c => c == '\n') + 1));
                        }
                    }
                }
            }
            // The failure message lists every fault, one per line.
            Assert.True(faults.Count == 0, string.Join(Environment.NewLine, faults));
        }

        /// <summary>
        /// The arguments after the one at <paramref name="at"/> when it is the format of a call named ...Format
        /// (after an IFormatProvider, if one comes first), with a params array counted by its items; else 0.
        /// </summary>
        private static int ArgumentsPassed(string source, int at)
        {
            // Walks back from the use. depth counts ")" characters passed but not yet matched, so
            // the brackets of a nested call that ends before the use are stepped over.
            int depth = 0, open = at;
            while (--open >= 0)
            {
                char c = source[open];
                if (c == ')')
                {
                    depth++;
                }
                else if (c == '(' && depth > 0)
                {
                    // This "(" closes off a bracket pair that was passed, so it cannot enclose the
                    // use.
                    depth--;
                }
                else if (c == '(' && NameBefore(source, open).Length > 0)
                {
                    // An unmatched "(" preceded by a name is the call enclosing the use. A bare
                    // "(" (a cast or grouping) has no name before it and is walked past.
                    break;
                }
                else if (depth == 0 && (c == ';' || c == '{' || c == '}'))
                {
                    // Reaching a statement or block boundary at this level means the use is not
                    // inside a call's arguments; for "var s = Resources.Foo;" the walk meets the
                    // previous ";" or "{" and returns 0.
                    return 0;
                }
            }
            // open < 0 means the walk reached the start of the file. Only a call whose name ends
            // in Format counts, such as string.Format or AppendFormat.
            if (open < 0 || !NameBefore(source, open).EndsWith("Format"))
            {
                return 0;
            }
            // Splits the call's arguments from just after its "(" up to the matching ")"; each
            // part keeps its start position so the use can be located among them.
            var arguments = SplitArguments(source, open + 1, ')');
            // A first argument mentioning Culture or Provider is taken to be an IFormatProvider,
            // and the format becomes the second argument: in
            // string.Format(CultureInfo.CurrentCulture, Resources.Foo, a), format is 1.
            int format = Regex.IsMatch(arguments[0].Value, "Culture|Provider") ? 1 : 0;
            // The use must lie inside the format argument itself. In Format("{0}", Resources.Foo)
            // the resource is a value, not the format, so the result is 0.
            if (arguments.Count <= format || at < arguments[format].Key || at >= arguments[format].Key + arguments[format].Value.Length)
            {
                return 0;
            }
            var rest = arguments.Skip(format + 1).ToList();
            if (rest.Count == 1 && Regex.IsMatch(rest[0].Value, @"^\s*new\s+object\s*\[\s*\]\s*\{"))
            {
                // A single "new object[] { ... }" is an explicit params array; its items are
                // counted by splitting from after its "{" to the matching "}", so { a, b } gives
                // 2.
                return SplitArguments(source, source.IndexOf('{', rest[0].Key) + 1, '}').Count;
            }
            // Otherwise each argument after the format counts as one.
            return rest.Count;
        }

        /// <summary>
        /// The comma-separated parts from <paramref name="start"/> to the closing <paramref name="close"/>, each
        /// with its position; brackets and quoted text nest.
        /// </summary>
        private static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>> SplitArguments(string source, int start, char close)
        {
            var parts = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string>>();
            // depth counts brackets opened inside the current part; a comma or the close character
            // ends a part only at depth 0.
            int depth = 0, partStart = start;
            for (int i = start; i < source.Length; i++)
            {
                char c = source[i];
                if (c == '"' || c == '\'')
                {
                    // Skips quoted text up to its closing quote, stepping past the character after
                    // each backslash, so commas and brackets inside string or char literals do not
                    // split parts.
                    while (++i < source.Length && source[i] != c)
                    {
                        i += source[i] == '\\' ? 1 : 0;
                    }
                }
                else if (c == '(' || c == '[' || c == '{')
                {
                    depth++;
                }
                else if (depth > 0 && (c == ')' || c == ']' || c == '}'))
                {
                    depth--;
                }
                else if (depth == 0 && (c == close || c == ','))
                {
                    // The key is the position of the part's first character, which may be
                    // whitespace; ArgumentsPassed compares positions against it.
                    parts.Add(new System.Collections.Generic.KeyValuePair<int, string>(partStart, source.Substring(partStart, i - partStart)));
                    partStart = i + 1;
                    if (c == close)
                    {
                        // Stops at the closing character. If it is never found, only the parts
                        // ended by commas are returned.
                        break;
                    }
                }
            }
            return parts;
        }

        /// <summary>
        /// Returns the identifier just before position at, skipping whitespace first. For
        /// "string.Format (" with at on "(" it gives "Format"; for "x = (" it gives "".
        /// </summary>
        private static string NameBefore(string source, int at)
        {
            int end = at;
            while (end > 0 && char.IsWhiteSpace(source[end - 1]))
            {
                end--;
            }
            int start = end;
            while (start > 0 && (char.IsLetterOrDigit(source[start - 1]) || source[start - 1] == '_'))
            {
                start--;
            }
            return source.Substring(start, end - start);
        }

        /// <summary>
        /// Called with no argument, so the compiler fills path with the calling source file's path.
        /// </summary>
        private static string ThisFile([CallerFilePath] string path = "")
        {
            return path;
        }
    }
}
