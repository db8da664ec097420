/*
 * Keeps process-wide culture state in static fields: the active UI culture, a pending UI culture
 * that has been requested but not yet made active, the formatting culture, and a lazily built list
 * of UI cultures that have satellite resource assemblies. Initialize picks the UI culture from a
 * test culture, the registry or an en-US fallback. It then applies both cultures to the calling
 * thread through SetThreadCulture. Setting PendingUICulture hands the change to
 * G.PerformAdminAction and records the new culture only when the exit code allows it. File lookups
 * probe culture-named subfolders of the executable directory, walking up the UI culture's parent
 * chain before trying en-US.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

using Microsoft.Win32;

using SyriRen.Logging;
using SyriRen.PerformAdminAction;

namespace SyriRen.Werks
{
  /// <summary>
  /// All members are static, and the static constructor seeds the state from whichever thread first
  /// touches the class.
  /// </summary>
  public class SyriRenCultureManager
  {
    /// <summary>
    /// Initialize opens this key under HKEY_LOCAL_MACHINE read-only, asking only for query-value
    /// rights.
    /// </summary>
    private const string _registryKeyPathActiveLanguage = @"SOFTWARE\Calbelia\Calbelia Alert Commander";
    /// <summary>
    /// This value may be a DWord holding an LCID, or any other kind whose text is used as a culture
    /// name.
    /// </summary>
    private const string _registryValueNameActiveLanguage = "Active Language";

    private const string _helpFileName = "Commander.chm";

    /// <summary>
    /// Starts as the thread's UI culture; only Initialize replaces it.
    /// </summary>
    private static CultureInfo s_activeUICulture;
    /// <summary>
    /// Null means no change has been requested, and the PendingUICulture getter then falls back to
    /// the active culture.
    /// </summary>
    private static CultureInfo s_pendingUICulture;
    /// <summary>
    /// Initialize changes this only in test mode; otherwise it stays the thread culture captured by
    /// the static constructor.
    /// </summary>
    private static CultureInfo s_activeFormatCulture;
    /// <summary>
    /// Stays null until AvailableUICultures is first read.
    /// </summary>
    private static List<CultureInfo> s_availableUICultures;

    static SyriRenCultureManager()
    {
      s_activeUICulture = Thread.CurrentThread.CurrentUICulture;
      s_pendingUICulture = null;
      s_activeFormatCulture = Thread.CurrentThread.CurrentCulture;
      s_availableUICultures = null;
    }

    #region Language

    /// <summary>
    /// With cultureTest true, sq-AL becomes both the UI and the formatting culture, and the
    /// registry is never read.
    /// </summary>
    public static void Initialize(bool cultureTest)
    {
      try
      {
        if (cultureTest)
        {
          s_activeUICulture = new CultureInfo("sq-AL");
          s_activeFormatCulture = s_activeUICulture;
        }
        else
        {
          // en-US is set first so it remains the result if the key is missing or any later step
          // throws.
          if (s_activeUICulture.Name != "en-US")
          {
            s_activeUICulture = new CultureInfo("en-US");
          }

          // This is null when the key does not exist, which leaves en-US in place.
          using (RegistryKey productFamilyRegistryKey = Registry.LocalMachine.OpenSubKey(_registryKeyPathActiveLanguage, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues))
          {
            if (productFamilyRegistryKey != null)
            {
              // GetValueKind throws if the value is absent, and the catch below then keeps en-US.
              RegistryValueKind registryValueKind = productFamilyRegistryKey.GetValueKind(_registryValueNameActiveLanguage);

              switch (registryValueKind)
              {
                // Every kind other than DWord is turned into text and used as a culture name; an
                // invalid name throws and is swallowed.
                default:
                  {
                    string name = productFamilyRegistryKey.GetValue(_registryValueNameActiveLanguage).ToString();
                    CultureInfo cultureInfo = new CultureInfo(name);
                    if (cultureInfo.Name != s_activeUICulture.Name)
                    {
                      s_activeUICulture = cultureInfo;
                    }
                  }
                  break;

                // A DWord is read as a numeric LCID.
                case RegistryValueKind.DWord:
                  {
                    int lcid = (int)productFamilyRegistryKey.GetValue(_registryValueNameActiveLanguage);
                    CultureInfo cultureInfo = new CultureInfo(lcid);
                    if (cultureInfo.Name != s_activeUICulture.Name)
                    {
                      s_activeUICulture = cultureInfo;
                    }
                  }
                  break;
              }
            }
          }
        }
      }
      catch (Exception)
      {
        // If anything goes wrong, just go with the fallbacks ('en-US').
      }

      // This runs after success and after a swallowed failure alike, so the thread always receives
      // whatever culture was settled on.
      SetThreadCulture();
    }

    /// <summary>
    /// Culture objects in the available list are cleared only if that list has already been loaded.
    /// </summary>
    public static void ClearCachedData()
    {
      if (s_activeUICulture != null)
      {
        s_activeUICulture.ClearCachedData();
      }

      if (s_pendingUICulture != null)
      {
        s_pendingUICulture.ClearCachedData();
      }

      if (s_pendingUICulture != null)
      {
        s_pendingUICulture.ClearCachedData();
      }

      if (s_availableUICultures != null)
      {
        Thread.MemoryBarrier();     // Force re-read to avoid enumerator error.
        foreach (CultureInfo cultureInfo in s_availableUICultures)
        {
          cultureInfo.ClearCachedData();
        }
      }
    }

    public static CultureInfo UICulture { get { return s_activeUICulture; } }

    public static CultureInfo PendingUICulture
    {
      get
      {
        if (s_pendingUICulture != null)
        {
          return s_pendingUICulture;
        }

        return UICulture;
      }
      set
      {
        // Assigning the same instance again does nothing, and value must be non-null because its
        // LCID is read.
        if (!ReferenceEquals(s_pendingUICulture, value))
        {
          // The admin action gets a wait of 180 times C.s32_1MS_Per_Second.
          int numberOfMillisecondsToWaitForErrant = 180 * C.s32_1MS_Per_Second;

          // The three parts are joined with '$': the action, the LCID of the new culture, and the
          // first three components of the version.
          string arguments = string.Format(CultureInfo.InvariantCulture,
                                           @"{0}${1}${2}",
                                           AdminActions.SetLanguage,
                                           value.LCID,
                                           G.GetWerksVersion().ToString(3));

          ExitCodes exitCode = G.PerformAdminAction(arguments, numberOfMillisecondsToWaitForErrant);

          // Every exit code except Success is logged as an error, including Error_RollBackSuccess.
          LogLevel severity = LogLevel.Error;
          if (exitCode == ExitCodes.Success)
          {
            severity = LogLevel.Info;
          }

          // The "from" culture in the log is the pending culture if one exists, otherwise the
          // active one.
          G.WerksEventLog
           .Write(severity,
                  string.Format(CultureInfo.InvariantCulture,
                                "{0}.{1}: PerformAdminAction returned {2} when trying to change from {3} to {4}.",
                                MethodBase.GetCurrentMethod().DeclaringType.Name,
                                MethodBase.GetCurrentMethod().Name,
                                exitCode,
                                s_pendingUICulture != null ? s_pendingUICulture : s_activeUICulture,
                                value));
          // Canceled, the two named errors and any unlisted code throw before the assignment, so
          // the pending culture stays unchanged.
          switch (exitCode)
          {
            case ExitCodes.Canceled:
              throw new OperationCanceledException();
            case ExitCodes.Error_CultureChange:
              throw new ArgumentException(Properties.Resources.SetupLanguageChoiceForm_ErrorMessage, "culture");
            case ExitCodes.Error_ElevationRequired:
              throw new UnauthorizedAccessException(Properties.Resources.SetupLanguageChoiceForm_ErrorMessage);
            case ExitCodes.Success:
            case ExitCodes.Error_RollBackSuccess:
              break;
            default:
              throw new Exception(Properties.Resources.SetupLanguageChoiceForm_ErrorMessage);
          }
          // Only the pending culture is recorded; UICulture and the thread cultures are left
          // untouched here.
          s_pendingUICulture = value;
        }
      }
    }

    public static CultureInfo FormatCulture { get { return s_activeFormatCulture; } }

    /// <summary>
    /// The list is built once and then returned as the same mutable instance on every read.
    /// </summary>
    public static List<CultureInfo> AvailableUICultures
    {
      get
      {
        if (s_availableUICultures == null)
        {
          Thread.MemoryBarrier();     // Force re-load to avoid enumerator error.
          s_availableUICultures = LoadAvailableUICultures();
        }
        return s_availableUICultures;
      }
    }

    /// <summary>
    /// Only the calling thread is changed; each other thread needs its own call.
    /// </summary>
    public static void SetThreadCulture()
    {
      Thread.CurrentThread.CurrentUICulture = UICulture;
      Thread.CurrentThread.CurrentCulture = FormatCulture;
    }

    /// <summary>
    /// Tracing UICulture fr-CA, it tries &lt;exe dir&gt;\fr-CA\fileName, then &lt;exe
    /// dir&gt;\fr\fileName, then &lt;exe dir&gt;\en-US\fileName, and returns null if none of them
    /// exists.
    /// </summary>
    public static string FindLocalizedFileFullPath(string fileName)
    {
      string fileFullPath = null;
      string parentDirectory = G.GetExecutableDirectory();
      CultureInfo cultureInfo = UICulture;
      while (fileFullPath == null && cultureInfo != null)
      {
        var localizedDirectory = Path.Combine(parentDirectory, cultureInfo.Name);
        var widgetFullPath = Path.Combine(localizedDirectory, fileName);
        if (File.Exists(widgetFullPath))
        {
          fileFullPath = widgetFullPath;
        }
        else
        {
          cultureInfo = cultureInfo.Parent;
          // The invariant culture is its own parent, so without this stop the loop would never
          // end.
          if (Object.ReferenceEquals(cultureInfo, CultureInfo.InvariantCulture))
          {
            cultureInfo = null;
          }
        }
      }

      // This en-US check runs even when en-US was already tried in the parent walk.
      if (fileFullPath == null)
      {
        // Finally, if we haven't found the widget yet, going with 'en-US':
        var localizedDirectory = Path.Combine(parentDirectory, "en-US");
        var widgetFullPath = Path.Combine(localizedDirectory, fileName);
        if (File.Exists(widgetFullPath))
        {
          fileFullPath = widgetFullPath;
        }
      }

      return fileFullPath;
    }

    /// <summary>
    /// Returns null when no culture folder holds the help file.
    /// </summary>
    public static string FindHelpFileFullPath()
    {
      return FindLocalizedFileFullPath(_helpFileName);
    }

    /// <summary>
    /// en-US is always added first, reusing the UICulture object when it is en-US.
    /// </summary>
    private static List<CultureInfo> LoadAvailableUICultures()
    {
      var availableUICultures = new List<CultureInfo>();

      if (UICulture.Name == "en-US")
      {
        availableUICultures.Add(UICulture);
      }
      else
      {
        availableUICultures.Add(new CultureInfo("en-US"));
      }

      try
      {
        // 'Assembly.GetExecutingAssembly()' is wrong, because it the assembly is different than the one running.
        var assembly = Assembly.GetEntryAssembly(); // The executing application (commander.exe).
        string assemblyLocation = assembly.Location;
        string path = Path.GetDirectoryName(assemblyLocation);
        // For an entry assembly Commander.exe, this yields Commander.resources.dll.
        string fileName = string.Format(CultureInfo.InvariantCulture, "{0}.resources.dll", Path.GetFileNameWithoutExtension(assemblyLocation));

        var directoryInfo = new DirectoryInfo(path);
        // Only the direct subfolders are scanned, and each folder's name is taken as a culture
        // name.
        DirectoryInfo[] directoryInfos = directoryInfo.GetDirectories("*", SearchOption.TopDirectoryOnly);
        if (directoryInfos != null)
        {
          foreach (var DirectoryInfo in directoryInfos)
          {
            var cultureName = DirectoryInfo.Name;
            var fileInfos = DirectoryInfo.GetFiles(fileName, SearchOption.TopDirectoryOnly);
            if (fileInfos != null && fileInfos.Length > 0)  // Sometimes these are just junk directories.
            {
              // NOTE:       If the language packs don't have matching names, this will throw.
              try
              {
                // en-US is skipped here because it was already added above.
                if (cultureName != "en-US")
                {
                  availableUICultures.Add(new CultureInfo(cultureName));
                }
              }
              catch (Exception exception)
              {
                // An invalid folder name is logged and only that folder is dropped, so the scan
                // continues.
                var errorMessage = string.Format(CultureInfo.InvariantCulture,
                                                 @"We found a directory named '{0}' with the file '{1}', but '{0}' doesn't seem to be a valid culture name:"
                                                   + "\r\n" +
                                                   "{2}",
                                                 cultureName,
                                                 fileName,
                                                 exception);
                G.WerksEventLog.Write(LogLevel.Error, errorMessage);
              }
            }
          }
          // The ordinal sort by name means en-US need not stay first; for example, de-DE sorts
          // ahead of it.
          availableUICultures.Sort(
            (lhs, rhs) => string.CompareOrdinal(lhs.Name, rhs.Name));
        }
      }
      catch (Exception exception)
      {
        // After any other failure, the list keeps the entries added so far, unsorted, and the
        // error is logged only if the event log exists.
        if (G.WerksEventLog != null)
        {
          var errorMessage
            = string.Format(CultureInfo.InvariantCulture,
                            "Unexpected exception in {0}.{1}:\r\n{2}",
                            MethodBase.GetCurrentMethod().DeclaringType.FullName,
                            MethodBase.GetCurrentMethod().Name,
                            exception);
          G.WerksEventLog.Write(LogLevel.Error, errorMessage);
        }
      }
      // The result is never null and always holds at least en-US.
      return availableUICultures;
    }

    #endregion
  }
}
