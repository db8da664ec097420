/*
 * Loads embedded resources (bitmaps, images, icons and raw streams) from a satellite assembly
 * chosen for the UI culture, falling back to the executing assembly, and can keep the results in a
 * name-keyed hashtable. Setting UICulture picks the satellite assembly. Every loader then goes
 * through TryLoadLocalizedStreamResourceCore, which reads the satellite first and the main
 * assembly second. The typed loaders check the cache, decode the stream into their type and store
 * the result when caching is asked for. Current hands out one lazily created shared instance,
 * while the public constructor still allows separate ones.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Reflection;

namespace SyriRen.Werks
{
    public class ResourceLoader
    {
        /// <summary>
        /// Shared instance, created on the first read of Current.
        /// </summary>
        private static ResourceLoader _resourceLoader;
        private Assembly _currentAssembly;
        /// <summary>
        /// Satellite assembly for the current UI culture, or null when none was found; while it is
        /// null, every lookup reads only the executing assembly.
        /// </summary>
        private Assembly _satelliteAssembly;

        private CultureInfo _uiCultureInfo;

        /// <summary>
        /// Set to true in the constructor and changed by no member shown; when false, loaders
        /// neither read nor write the cache, whatever their cache argument says.
        /// </summary>
        private bool _useCache;
        /// <summary>
        /// Cache of loaded objects. Bitmaps, images and streams are keyed by the bare resource name
        /// and icons by the name plus a '#' suffix, so one name can hold only one of the first
        /// three kinds at a time.
        /// </summary>
        private System.Collections.Hashtable _resourceCache;

        public ResourceLoader()
        {
            _useCache = true;
            _resourceCache = new System.Collections.Hashtable(50);
            // The executing assembly must be set before UICulture, because the UICulture setter
            // looks up satellites of this assembly.
            _currentAssembly = Assembly.GetExecutingAssembly();
            UICulture = Thread.CurrentThread.CurrentUICulture;
        }

        /// <summary>
        /// Creates the shared loader on first access with the thread's UI culture at that moment;
        /// later culture changes on the thread don't reach it unless UICulture is set.
        /// </summary>
        public static ResourceLoader Current
        {
            get
            {
                if (_resourceLoader == null)
                {
                    _resourceLoader = new ResourceLoader();
                }
                return _resourceLoader;
            }
        }

        public CultureInfo UICulture
        {
            get { return _uiCultureInfo; }

            set
            {
                _uiCultureInfo = value;
                // Cleared first so that, if the walk below finds no satellite, lookups fall back
                // to the executing assembly instead of keeping the satellite for the previous
                // culture.
                _satelliteAssembly = null;

                var enUsCultureInfo = new CultureInfo("en-US");
                CultureInfo culture = _uiCultureInfo;
                // Walks from the given culture up its Parent chain, for example from a specific
                // culture to its neutral parent, until a satellite loads or the loop condition
                // ends the walk.
                while (
                    (culture != null) &&
                    (culture != CultureInfo.InvariantCulture) &&
                    (culture != enUsCultureInfo))
                {
                    try
                    {
                        _satelliteAssembly = _currentAssembly.GetSatelliteAssembly(culture);
                        break;
                    }
                    catch (FileNotFoundException)
                    {
                    }
                    // A missing satellite for this culture (FileNotFoundException) moves on to the
                    // parent; any other exception from GetSatelliteAssembly leaves the setter.
                    culture = culture.Parent;
                }
            }
        }

        public void ClearCache()
        {
            // Only drops the references; cached bitmaps, icons and streams are not disposed here.
            _resourceCache.Clear();
        }

        /// <summary>
        /// The overloads without a cache argument cache every successful load.
        /// </summary>
        public Bitmap TryLoadLocalizedBitmapResource(string name)
        {
            return TryLoadLocalizedBitmapResource(name, true);
        }

        public Bitmap TryLoadLocalizedBitmapResource(string name, bool cache)
        {
            Bitmap resourceBitmap = null;
            if (_useCache)
            {
                // The as cast yields null when the entry is missing or holds another type, for
                // example a Stream cached under the same name; that triggers a fresh load, which
                // may then replace the entry.
                resourceBitmap = _resourceCache[name] as Bitmap;
            }

            if (resourceBitmap == null)
            {
                var resourceStream = TryLoadLocalizedStreamResourceCore(name);
                if (resourceStream != null)
                {
                    // Decodes the whole resource into a new Bitmap; a stream that isn't a valid
                    // image makes the constructor throw to the caller.
                    resourceBitmap = new Bitmap(resourceStream);
                }

                if (_useCache)
                {
                    // Failed loads (null) are never cached, so a missing resource is looked up
                    // again on each call.
                    if (cache && (resourceBitmap != null))
                    {
                        _resourceCache[name] = resourceBitmap;
                    }
                }
            }
            return resourceBitmap;
        }

        public Image TryLoadLocalizedImageResource(string name)
        {
            return TryLoadLocalizedImageResource(name, true);
        }

        public Image TryLoadLocalizedImageResource(string name, bool cache)
        {
            Image resourceImage = null;
            if (_useCache)
            {
                resourceImage = _resourceCache[name] as Image;
            }

            if (resourceImage == null)
            {
                var resourceStream = TryLoadLocalizedStreamResourceCore(name);
                if (resourceStream != null)
                {
                    resourceImage = Image.FromStream(resourceStream);
                }

                if (_useCache)
                {
                    if (cache && (resourceImage != null))
                    {
                        _resourceCache[name] = resourceImage;
                    }
                }
            }
            return resourceImage;
        }

        public Icon TryLoadLocalizedIconResource(string name)
        {
            return TryLoadLocalizedIconResource(name, true);
        }

        public Icon TryLoadLocalizedIconResource(string name, bool cache)
        {
            // Icons get their own keys so that sized and default copies of one file can both be
            // cached; for example, 'app.ico' is stored as 'app.ico#default'.
            var cachedName = name + "#" + "default";

            Icon resourceIcon = null;
            if (_useCache)
            {
                resourceIcon = _resourceCache[cachedName] as Icon;
            }

            if (resourceIcon == null)
            {
                var resourceStream = TryLoadLocalizedStreamResourceCore(name);
                if (resourceStream != null)
                {
                    resourceIcon = new Icon(resourceStream);
                }

                if (_useCache)
                {
                    if (cache && (resourceIcon != null))
                    {
                        _resourceCache[cachedName] = resourceIcon;
                    }
                }
            }
            return resourceIcon;
        }

        public Icon TryLoadLocalizedIconResource(string name, Size size)
        {
            return TryLoadLocalizedIconResource(name, size, true);
        }

        public Icon TryLoadLocalizedIconResource(string name, Size size, bool cache)
        {
            // The size becomes part of the key through Size.ToString, so 'app.ico' at 16 by 16 is
            // cached as 'app.ico#{Width=16, Height=16}', and each requested size is loaded and
            // cached separately.
            var cachedName = name + "#" + size.ToString();

            Icon resourceIcon = null;
            if (_useCache)
            {
                resourceIcon = _resourceCache[cachedName] as Icon;
            }

            if (resourceIcon == null)
            {
                var resourceStream = TryLoadLocalizedStreamResourceCore(name);
                if (resourceStream != null)
                {
                    // This Icon constructor takes the version in the icon file that best matches
                    // the requested size.
                    resourceIcon = new Icon(resourceStream, size);
                }

                if (_useCache)
                {
                    if (cache && (resourceIcon != null))
                    {
                        _resourceCache[cachedName] = resourceIcon;
                    }
                }
            }
            return resourceIcon;
        }

        /// <summary>
        /// Replaces the contents of imageList with the named resources in array order, loading each
        /// as an icon or as an image. Names that fail to load are skipped, so indices shift: with
        /// names {a, b, c} and b missing, c ends up at index 1. Returns true when at least one
        /// entry was added; an empty array just clears the list and returns false.
        /// </summary>
        public bool TryLoadLocalizedImageStream(
            ImageList imageList, string[] names, bool loadAsIcons)
        {
            var added = false;
            imageList.Images.Clear();
            foreach (var name in names)
            {
                if (loadAsIcons)
                {
                    // cache is false, so images handed to the ImageList are not also stored in the
                    // shared cache, though entries cached earlier are still read.
                    var resourceIcon = TryLoadLocalizedIconResource(name, false);
                    if (resourceIcon != null)
                    {
                        imageList.Images.Add(resourceIcon);
                        added = true;
                    }
                }
                else
                {
                    var resourceImage = TryLoadLocalizedImageResource(name, false);
                    if (resourceImage != null)
                    {
                        imageList.Images.Add(resourceImage);
                        added = true;
                    }
                }
            }
            return added;
        }

        public Stream TryLoadLocalizedStreamResource(string name)
        {
            return TryLoadLocalizedStreamResource(name, true);
        }

        public Stream TryLoadLocalizedStreamResource(string name, bool cache)
        {
            Stream resourceStream = null;
            if (_useCache)
            {
                // A cached stream comes back as the same object on every call, so all callers
                // share one read position.
                resourceStream = _resourceCache[name] as Stream;
            }
            if (resourceStream == null)
            {
                resourceStream = TryLoadLocalizedStreamResourceCore(name);
                if (_useCache)
                {
                    if (cache && (resourceStream != null))
                    {
                        _resourceCache[name] = resourceStream;
                    }
                }
            }
            return resourceStream;
        }

        /// <summary>
        /// Looks up a manifest resource by its full name, first in the satellite assembly
        /// (swallowing any exception it throws) and then in the executing assembly; returns null
        /// when neither has it.
        /// </summary>
        private Stream TryLoadLocalizedStreamResourceCore(string name)
        {
            Stream localizedStream = null;
            if (_satelliteAssembly != null)
            {
                try
                {
                    localizedStream = _satelliteAssembly.GetManifestResourceStream(name);
                }
                catch (Exception)
                {
                }
            }

            if (localizedStream == null)
            {
                localizedStream = _currentAssembly.GetManifestResourceStream(name);
            }
            return localizedStream;
        }

        /// <summary>
        /// Copies an embedded resource to a file. Returns true when the resource was found and was
        /// either written or left alone because the file exists and overwriteExisting is false.
        /// Returns false, after logging, when the resource is missing or any exception occurs while
        /// writing.
        /// </summary>
        public bool TrySaveLocalizedStreamResource(string embeddedResourceName,
                                               string destinationFileFullPath,
                                               bool overwriteExisting)
        {
            bool result = false;
            try
            {
                var resourceStream = TryLoadLocalizedStreamResourceCore(embeddedResourceName);

                if (resourceStream == null)
                {
                    G.WerksEventLog.Write(string.Format(CultureInfo.InvariantCulture, "{0}: Unable to load embedded resource by the name '{1}'.",
                                                   MethodBase.GetCurrentMethod().Name,
                                                   embeddedResourceName));
                }
                else
                {
                    // FileMode.Create truncates an existing file, so with overwriteExisting true
                    // the old contents are replaced.
                    if (overwriteExisting || !File.Exists(destinationFileFullPath))
                    {
                        using (var file = new FileStream(destinationFileFullPath, FileMode.Create))
                        {
                            var fileWrite = new BinaryWriter(file);
                            var buffer = new byte[4096];
                            int count = 0;
                            // Copies in 4096-byte chunks until Read returns 0 at the end of the
                            // resource stream.
                            while ((count = resourceStream.Read(buffer, 0, 4096)) > 0)
                            {
                                fileWrite.Write(buffer, 0, count);
                            }
                        }
                    }
                    result = true;
                }
            }
            catch (Exception ex)
            {
                G.WerksEventLog.Write(SyriRen.Logging.LogLevel.Error, ex.ToString());
            }
            return result;
        }
    }
}
