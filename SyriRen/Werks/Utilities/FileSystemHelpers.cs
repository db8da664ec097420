using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using SyriRen.Interop;

using Microsoft.Win32.SafeHandles;

namespace SyriRen.Werks.Utilities
{
    /// <summary>
    /// Tidy-Related utility functions for manipulating files, directories, hard drives
    /// </summary>
	public class FileSystemHelpers
	{
		/// <summary>
		/// The directory bit of a find data's file attributes
		/// </summary>
		private const int FileAttributeDirectory = 0x10;

		/// <summary>
		/// private ctor to prevent instance creation
		/// </summary>
		private FileSystemHelpers()
		{
		}

		/// <summary>
		/// A stronger file delete that resets read-only if an unauthorized exception is thrown
		/// </summary>
		/// <param name="fileFullName">The fully-qualified file path</param>
		public static void StrongFileDelete(string fileFullName)
		{
			// Only UnauthorizedAccessException is retried. Other errors, such as a file in use,
			// propagate to the caller.
			try
			{
				// Concurrency issue = any error here.
				File.Delete(fileFullName);
			}
			catch(UnauthorizedAccessException)
			{
				// If the path is a directory, the exception is swallowed and nothing is deleted.
				// GetAttributes can also throw here if the file vanished in the meantime.
				if((File.GetAttributes(fileFullName) & FileAttributes.Directory) != FileAttributes.Directory)
				{
					// The UnauthorizedAccessException is most often because the
					// file is read-only, so set it to normal and then re-try:
					File.SetAttributes(fileFullName, FileAttributes.Normal);

					File.Delete(fileFullName);
				}
			}
		}

		/// <summary>
		/// A stronger directory move that copies then deletes if a move is impossible (e.g., different volume)
		/// </summary>
		/// <param name="rootSourceDir">The source directory (fully-qualified path)A</param>
		/// <param name="rootDestDir">The destination directory (fully-qualified path)</param>
        /// <param name="bOverwrite">Whether or not to allow overwriting of destination files</param>
		public static void StrongDirectoryMove(string rootSourceDir, string rootDestDir, bool bOverwrite)
		{
			// A missing source, or a source equal to the destination, does nothing. The equality
			// check compares full paths ignoring case and trailing separators.
			if (!Directory.Exists(rootSourceDir))
			{
				return;
			}

			if (string.Equals(Path.GetFullPath(rootSourceDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
				Path.GetFullPath(rootDestDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			if (!Directory.Exists(rootDestDir))
			{
				// When the destination does not exist, the whole tree moves in one call.
				// Directory.Move cannot cross volumes, and that exception reaches the caller.
				Directory.Move(rootSourceDir, rootDestDir);
			}
			else
			{
				DirectoryInfo rootSrcDirInfo = new DirectoryInfo(rootSourceDir);
				FileInfo[] fileInfos = rootSrcDirInfo.GetFiles();
				// This is the merge path. Files already in the destination are overwritten only
				// when bOverwrite is set, and are otherwise left behind in the source.
				foreach (FileInfo fileInfo in fileInfos)
				{
					string destFileName = Path.Combine(rootDestDir, fileInfo.Name);

					try
					{
						if (!File.Exists(destFileName))
						{
							fileInfo.MoveTo(destFileName);
                        }
                        else
                        {
                            if (bOverwrite)
                            {
								StrongFileDelete(destFileName);	// Concurrency issue = error processing loop 

								fileInfo.MoveTo(destFileName);
							}
						}
					}
					catch
					{
						//Error on to next file!
					}
				}

				DirectoryInfo[] directoryInfos = rootSrcDirInfo.GetDirectories();
				foreach (DirectoryInfo directoryInfo in directoryInfos)
				{
					string destFolder = Path.Combine(rootDestDir, directoryInfo.Name);

					// Subfolders missing at the destination are moved whole. Ones that already
					// exist are merged recursively with the same overwrite rule.
					if (!Directory.Exists(destFolder))
					{
						try
						{
							Directory.Move(directoryInfo.FullName, destFolder);
						}
						catch
						{
							//Error on to next folder!
						}
					}
					else
					{
                        StrongDirectoryMove(directoryInfo.FullName, destFolder, bOverwrite);
					}
				}

				// The source is removed only when the merge left nothing behind in it. Files
				// skipped when bOverwrite is false, or whose move failed, stay in the source.
				if (Directory.Exists(rootSourceDir) && IsDirectoryEmpty(rootSourceDir))
				{
					Directory.Delete(rootSourceDir, false);
				}
			}
		}

        /// <summary>
        /// Sanitizes a proposed string for use as a file name after striping out invalid chars.
        /// Note that '\' '/' invalid chars ARE included.
        /// E.g. "c:\path\to\file" IS included, so it's recommended that only a file, rather than
        /// a qualified file path be supplied to this method.
        /// </summary>
        /// <param name="proposedString">The proposed string to sanitize</param>
        /// <returns>The proposed string with all invalid filename chars removed</returns>
		public static string SanitizeStringForUseInFileName(string proposedString)
		{
			// Null or empty input returns an empty string, never null.
			if (string.IsNullOrEmpty(proposedString))
			{
				return string.Empty;
			}

			string result = proposedString;
			
			// Remove invalid file name chars
			char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
			int index = result.IndexOfAny(invalidFileNameChars);
			while(index >= 0)
			{
				// Each invalid char is removed in place, and the search restarts at the same index
				// because the next char has shifted into it. For example, "a/b:c" becomes "abc".
				// Path separators count as invalid, so a full path collapses into one name.
				result = result.Remove(index, 1);
				index = result.IndexOfAny(invalidFileNameChars, index);
			}

			return result;
		}

        /// <summary>
        /// Determines whether the given directory specified by the given
        /// DirectoryInfo is empty, i.e., has no files nor directories.
        /// </summary>
        /// <param name="directoryInfo">Information for the directory to test</param>
        /// <returns>Whether the given directory is empty</returns>
        public static bool IsDirectoryEmpty(DirectoryInfo directoryInfo)
        {
            return IsDirectoryEmpty(directoryInfo.FullName);
        }

        /// <summary>
        /// Determines whether the given directory is empty, i.e., has no files nor directories.
        /// Will return true if the directory is empty, or if the directory doesn't exist.
        /// </summary>
        /// <param name="directoryName">The name (fully-qualified path) to test</param>
        /// <returns>Whether the given directory is empty</returns>
        public static bool IsDirectoryEmpty(string directoryName)
        {
            // A directory that does not exist is reported as empty.
            if (Directory.Exists(directoryName))
            {
                // 2 is the Win32 "file not found" code.
                const int ErrorFileNotFound = 2;
                string fileSearchPattern = Path.Combine(directoryName, "*");
				Kernel32.WIN32_FIND_DATA findData = new Kernel32.WIN32_FIND_DATA();
				IntPtr moreFiles = Kernel32.FindFirstFile(fileSearchPattern, findData);
				if (moreFiles == Kernel32.INVALID_HANDLE_VALUE)
				{
                    int error = Marshal.GetLastWin32Error();
					// Any other FindFirstFile failure, such as access denied, reports the
					// directory as not empty.
					if (error == ErrorFileNotFound)
                    {
                        // No files found - not an error condition:
						return true;
					}
                    else
                    {
						return false;
					}
                }
				do
				{
					// Every directory listing returns "." and "..", and they must be skipped. Any
					// other entry, whether file or folder, makes the directory non-empty.
					if (findData.cFileName != "." && findData.cFileName != "..")
					{
						// The find handle must be closed on every exit after a successful
						// FindFirstFile, or it leaks.
						Kernel32.FindClose(moreFiles);
						moreFiles = IntPtr.Zero;
						return false;   // Some file was found
					}
				} while (Kernel32.FindNextFile(moreFiles, findData));

				Kernel32.FindClose(moreFiles);
				moreFiles = IntPtr.Zero;
				return true;
			}

            return true;
		}
		
        /// <summary>
        /// Determines whether there's at least on file in the given directory
        /// </summary>
        /// <param name="directoryInfo">Information for the directory to test</param>
        /// <param name="recursive">Whether ot not to test recursively</param>
        /// <returns>Whether or not there exists at least one file (recursively if requested)</returns>
        public static bool AtLeastOneFileExists(DirectoryInfo directoryInfo, bool recursive)
        {
			return AtLeastOneFileExists(directoryInfo.FullName, "*", recursive);
        }

        /// <summary>
        /// Determines whether there's at least on file in a directory that matches a given
        /// DOS-Style search pattern.
        /// </summary>
        /// <param name="directoryInfo">Information for the directory to test</param>
        /// <param name="fileSearchPattern">A DOS-style file search specification</param>
        /// <param name="recursive">Whether ot not to test recursively</param>
        /// <returns>Whether or not there exists at least one file (recursively if requested)</returns>
		public static bool AtLeastOneFileExists(DirectoryInfo directoryInfo, string fileSearchPattern,
            bool recursive)
        {
            return AtLeastOneFileExists(directoryInfo.FullName, fileSearchPattern, recursive);
		}

        /// <summary>
        /// Determines whether there's at least one file in the given directory
        /// </summary>
        /// <param name="directoryName">The name (fully-qualified path) to test</param>
        /// <param name="recursive">Whether ot not to test recursively</param>
        /// <returns>Whether or not there exists at least one file (recursively if requested)</returns>
        public static bool AtLeastOneFileExists(string directoryName, bool recursive)
        {
            return AtLeastOneFileExists(directoryName, "*", recursive);
        }

        /// <summary>
        /// Determines whether there's at least one file in a directory that matches a given
        /// DOS-Style search pattern.
        /// </summary>
        /// <param name="directoryName">The name (fully-qualified path) to test</param>
        /// <param name="fileSearchPattern">A DOS-style file search specification</param>
        /// <param name="recursive">Whether or not to test recursively</param>
        /// <returns>Whether or not there exists at least one file (recursively if requested)
        /// that matches given DOS-Style search pattern.</returns>
		public static bool AtLeastOneFileExists(string directoryName, string fileSearchPattern, bool recursive)
		{
			bool AtLeastOneFile = false;

			// Check if this directory has a least 1 file

			if(Directory.Exists(directoryName))
			{
				// The pattern is applied only to files in this directory. Subdirectories are
				// always enumerated with "*" so recursion reaches folders whose names do not
				// match.
				string fileSearchName = Path.Combine(directoryName, fileSearchPattern);

				Kernel32.WIN32_FIND_DATA fileData = new Kernel32.WIN32_FIND_DATA();
				IntPtr moreFiles = Kernel32.FindFirstFile(fileSearchName, fileData);
				
				if ((moreFiles != Kernel32.INVALID_HANDLE_VALUE))
				{
					bool done = false;
					
					do 
					{
						// Directories that match the pattern are skipped, and only non-directory
						// entries count.
						if ((fileData.dwFileAttributes & FileAttributeDirectory) != FileAttributeDirectory)
						{
							// Found 1 file
							AtLeastOneFile = true;
						}

						// The scan stops at the first matching file without reading further
						// entries.
						done = AtLeastOneFile;
						if (!done)
						{
							done = (Kernel32.FindNextFile(moreFiles, fileData) == false);
						}
					} 
					while (!done);

					Kernel32.FindClose(moreFiles);
					moreFiles = IntPtr.Zero;
				}

				// Subfolders are searched only when recursion is on and this level had no match.
				// The first subtree that finds a file ends the search.
				if (recursive && (!AtLeastOneFile))
				{
					//Check this folder's sub folders

					// Add * to make search pattern for directories.
					string directorySearchName = Path.Combine(directoryName, "*");

					Kernel32.WIN32_FIND_DATA directoryData = new Kernel32.WIN32_FIND_DATA();
					// FindExSearchLimitToDirectories is only a hint, and file systems may still
					// return files. The attribute check below is therefore what filters
					// directories.
					IntPtr moreDirectories = Kernel32.FindFirstFileEx(
						directorySearchName, 
						Kernel32.FINDEX_INFO_LEVELS.FindExInfoStandard,
						directoryData,
						Kernel32.FINDEX_SEARCH_OPS.FindExSearchLimitToDirectories,
						IntPtr.Zero,
						0);
					
					if ((moreDirectories != Kernel32.INVALID_HANDLE_VALUE))
					{
						bool done = false;
						
						do 
						{
							if (((directoryData.dwFileAttributes & FileAttributeDirectory) == FileAttributeDirectory))
							{
								if (recursive)
								{
									// Skipping "." and ".." prevents infinite recursion into the
									// same or parent folder.
									if (directoryData.cFileName != "." && directoryData.cFileName != "..")
									{
										AtLeastOneFile = AtLeastOneFileExists(
											Path.Combine(directoryName, directoryData.cFileName),
											fileSearchPattern, recursive);
									}
								}
							}

							done = AtLeastOneFile;
							if (!done)
							{
								done = (Kernel32.FindNextFile(moreDirectories, directoryData) == false);
							}
						} 
						while (!done);

						Kernel32.FindClose(moreDirectories);
						moreDirectories = IntPtr.Zero;
					}
				}
			}

			return AtLeastOneFile;
        }

        /// <summary>
        /// Gets the file count for the given directory specified by the given
        /// DirectoryInfo (directory only).
        /// </summary>
        /// <param name="directoryInfo">Information for the directory to test</param>
        /// <param name="recursive">Whether or not to test recursively</param>
        /// <returns>Teh file count for the given directory</returns>
        public static int GetFileCountForDirectory(DirectoryInfo directoryInfo, 
            bool recursive)
        {
            return GetFileCountForDirectory(directoryInfo.FullName, "*", recursive);
		}

        /// <summary>
        /// Gets the file count for the given directory specified by the given
        /// DirectoryInfo for files that match a DOS-Style "fileSearchPattern"
        /// along with an optional "recursive" (including subdirectories) search.
        /// </summary>
        /// <param name="directoryInfo">Information for the directory to test</param>
        /// <param name="fileSearchPattern">A DOS-style file search specification</param>
		/// <param name="recursive">Whether or not to test recursively</param>
		/// <returns>Teh file count for the given directory</returns>
		public static int GetFileCountForDirectory(DirectoryInfo directoryInfo, string fileSearchPattern,
            bool recursive)
        {
			return GetFileCountForDirectory(directoryInfo.FullName, fileSearchPattern, recursive);
		}

        /// <summary>
        /// Gets the file count for the given directory (directory only)
        /// </summary>
        /// <param name="directoryName">The name (fully-qualified path) to test</param>
        /// <param name="recursive">Whether or not to test recursively</param>
        /// <returns>Teh file count for the given directory</returns>
        public static int GetFileCountForDirectory(string directoryName, bool recursive)
        {
            return GetFileCountForDirectory(directoryName, "*", recursive);
        }

        /// <summary>
        /// Gets the file count for the given directory for files that match a DOS-Style
        /// "fileSearchPattern" along with an optional "recursive" (including subdirectories) search
        /// </summary>
        /// <param name="directoryName">The name (fully-qualified path) to test</param>
        /// <param name="fileSearchPattern">A DOS-style file search specification</param>
        /// <param name="recursive">Whether or not to test recursively</param>
        /// <returns>Teh file count for the given directory</returns>
        public static int GetFileCountForDirectory(string directoryName, string fileSearchPattern, bool recursive)
        {
			  int fileCount = 0;

			// get the file count for this is directory
			if(Directory.Exists(directoryName))
			{
				// Only files count, and the pattern is applied per folder.
				string fileSearchName = Path.Combine(directoryName, fileSearchPattern);

				Kernel32.WIN32_FIND_DATA fileData = new Kernel32.WIN32_FIND_DATA();
				IntPtr moreFiles = Kernel32.FindFirstFile(fileSearchName, fileData);
				
				// An invalid handle means no match or an error. Either way this level adds 0 files
				// instead of throwing.
				if ((moreFiles != Kernel32.INVALID_HANDLE_VALUE))
				{
					do 
					{
						if ((fileData.dwFileAttributes & FileAttributeDirectory) != FileAttributeDirectory)
						{
							// increment the file count for each file that is found
							fileCount++;
						}

					} while (Kernel32.FindNextFile(moreFiles, fileData) == true);
					Kernel32.FindClose(moreFiles);
					moreFiles = IntPtr.Zero;
				}
				if (recursive)
				{
					//Check this folder's sub folders

					// Add * to make search pattern for directories.
					string directorySearchName = Path.Combine(directoryName, "*");
					
					// Subfolders are listed with "*" regardless of the file pattern, and each
					// one's count is added in.
					Kernel32.WIN32_FIND_DATA directoryData = new Kernel32.WIN32_FIND_DATA();
					IntPtr moreDirectories = Kernel32.FindFirstFileEx(
						directorySearchName, 
						Kernel32.FINDEX_INFO_LEVELS.FindExInfoStandard,
						directoryData,
						Kernel32.FINDEX_SEARCH_OPS.FindExSearchLimitToDirectories,
						IntPtr.Zero,
						0);
					
					if ((moreDirectories != Kernel32.INVALID_HANDLE_VALUE))
					{
						do 
						{
							if (((directoryData.dwFileAttributes & FileAttributeDirectory) == FileAttributeDirectory))
							{
								if (recursive)
								{
									// Skipping "." and ".." prevents infinite recursion.
									if (directoryData.cFileName != "." && directoryData.cFileName != "..")
									{
										fileCount += GetFileCountForDirectory(
											Path.Combine(directoryName, directoryData.cFileName),
											fileSearchPattern, recursive);
									}
								}
							}
						} 
						while (Kernel32.FindNextFile(moreDirectories, directoryData) == true);
						Kernel32.FindClose(moreDirectories);
						moreDirectories = IntPtr.Zero;
					}
				}
			}

			return fileCount;
        }

        /// <summary>
        /// Gets the file size, in bytes, for the given directory (directory only)
        /// </summary>
        /// <param name="directoryInfo">Information for the directory to test</param>
        /// <param name="recursive">Whether or not to test recursively</param>
        /// <returns>Teh file size for the given directory</returns>
		public static long GetFileSizeBytesForDirectory(DirectoryInfo directoryInfo, 
			bool recursive)
        {
			return GetFileSizeBytesForDirectory(directoryInfo.FullName, "*", recursive);
        }

        /// <summary>
        /// Gets the file size, in bytes, for the given directory for files that match
        /// a DOS-Style "fileSearchPattern" along with an optional "recursive" (including
        /// subdirectories) search.
        /// </summary>
        /// <param name="directoryInfo">Information for the directory to test</param>
        /// <param name="fileSearchPattern">A DOS-style file search specification</param>
        /// <param name="recursive">Whether or not to test recursively</param>
        /// <returns>Teh file size for the given directory</returns>
		public static long GetFileSizeBytesForDirectory(DirectoryInfo directoryInfo, 
			string fileSearchPattern, bool recursive)
        {
			return GetFileSizeBytesForDirectory(directoryInfo.FullName, fileSearchPattern, recursive);
        }

        /// <summary>
        /// Gets the file size, in bytes, for the given directory (directory only)
        /// </summary>
        /// <param name="directoryName">The name (fully-qualified path) to test</param>
        /// <param name="recursive">Whether or not to test recursively</param>
        /// <returns>Teh file size for the given directory</returns>
        public static long GetFileSizeBytesForDirectory(string directoryName, bool recursive)
        {
			return GetFileSizeBytesForDirectory(directoryName, "*", recursive);
        }

        /// <summary>
        /// Gets the file size, in bytes, for the given directory for files that match
        /// a DOS-Style "fileSearchPattern" along with an optional "recursive" (including
        /// subdirectories) search.
        /// </summary>
        /// <param name="directoryName">The name (fully-qualified path) to test</param>
        /// <param name="fileSearchPattern">A DOS-style file search specification</param>
        /// <param name="recursive">Whether or not to test recursively</param>
        /// <returns>Teh file size for the given directory</returns>
		public static long GetFileSizeBytesForDirectory(string directoryName, string fileSearchPattern, bool recursive)
		{
			// Sizes add up in a long. Inaccessible folders contribute 0 without any error being
			// reported.
			long fileSize = 0;

			// get the file size for this directory
			if(Directory.Exists(directoryName))
			{
				// The pattern selects which files are summed at each level. Folder traversal is
				// not filtered by it.
				string fileSearchName = Path.Combine(directoryName, fileSearchPattern);

				Kernel32.WIN32_FIND_DATA fileData = new Kernel32.WIN32_FIND_DATA();
				IntPtr moreFiles = Kernel32.FindFirstFile(fileSearchName, fileData);
				
				if ((moreFiles != Kernel32.INVALID_HANDLE_VALUE))
				{
					do 
					{
						// Each file's size is built from its two 32-bit halves, cast through uint
						// so a low word with the top bit set is not sign-extended. For example,
						// high 1 and low 0x10 give 4294967312 bytes.
						if ((fileData.dwFileAttributes & FileAttributeDirectory) != FileAttributeDirectory)
						{
							// increment the file size for each file that is found
							fileSize += ((long)(uint)fileData.nFileSizeHigh << 32) | (uint)fileData.nFileSizeLow;
						}

					} while (Kernel32.FindNextFile(moreFiles, fileData) == true);
					Kernel32.FindClose(moreFiles);
					moreFiles = IntPtr.Zero;
				}
				if (recursive)
				{
					//Check this folder's sub folders

					// Add * to make search pattern for directories.

					string directorySearchName = Path.Combine(directoryName, "*");
					
					Kernel32.WIN32_FIND_DATA directoryData = new Kernel32.WIN32_FIND_DATA();
					IntPtr moreDirectories = Kernel32.FindFirstFileEx(
						directorySearchName, 
						Kernel32.FINDEX_INFO_LEVELS.FindExInfoStandard,
						directoryData,
						Kernel32.FINDEX_SEARCH_OPS.FindExSearchLimitToDirectories,
						IntPtr.Zero,
						0);
					
					if ((moreDirectories != Kernel32.INVALID_HANDLE_VALUE))
					{
						do 
						{
							if (((directoryData.dwFileAttributes & FileAttributeDirectory) == FileAttributeDirectory))
							{
								if (recursive)
								{
									// Skipping "." and ".." prevents infinite recursion.
									if (directoryData.cFileName != "." && directoryData.cFileName != "..")
									{
										fileSize += GetFileSizeBytesForDirectory(
											Path.Combine(directoryName, directoryData.cFileName),
											fileSearchPattern, recursive);
									}
								}
							}
						} 
						while (Kernel32.FindNextFile(moreDirectories, directoryData) == true);
						Kernel32.FindClose(moreDirectories);
						moreDirectories = IntPtr.Zero;
					}
				}
			}

			return fileSize;
        }
    }




    /// <summary>
    /// Compares two DirectoryInfo instances for an equal FullName value
    /// </summary>
	public class DirectoryInfoFullNameComparer : IComparer<DirectoryInfo>
	{
		// for which to compare in full then name comparer
        private StringComparison m_comparisonType;

        /// <summary>
        /// Creates a new instance with a given comparison type
        /// </summary>
        /// <param name="comparisonType">A string "type" of comparison to perform</param>
        public DirectoryInfoFullNameComparer(StringComparison comparisonType)
		{
			m_comparisonType = comparisonType;
		}

        /// <summary>
        /// Compares two items for a their full path names.
        /// </summary>
        /// <param name="x">First DirectoryInfo item.</param>
        /// <param name="y">Second DirectoryInfo item.</param>
        /// <returns>Compare result (therefore >0 means not equal)</returns>
        public int Compare(DirectoryInfo x, DirectoryInfo y)
		{
			// The sign follows String.Compare with the stored StringComparison. Null items throw
			// NullReferenceException.
			return String.Compare(x.FullName, y.FullName, m_comparisonType);
		}
	}

    /// <summary>
    /// Compares two DirectoryInfo instances for an equal Name value
    /// </summary>
	public class DirectoryInfoNameComparer : IComparer<DirectoryInfo>
	{
        // for which to compare in name comparer
        private StringComparison m_comparisonType;

        /// <summary>
        /// Creates a new instance with a given comparison type
        /// </summary>
        /// <param name="comparisonType">A string "type" of comparison to perform</param>
        public DirectoryInfoNameComparer(StringComparison comparisonType)
        {
            m_comparisonType = comparisonType;
        }

        /// <summary>
        /// Compares two items for a their simple names
        /// </summary>
        /// <param name="x">First DirectoryInfo item.</param>
        /// <param name="y">Second DirectoryInfo item.</param>
        /// <returns>Compare result (therefore >0 means not equal)</returns>
        public int Compare(DirectoryInfo x, DirectoryInfo y)
        {
            // Only the last path segment is compared, so folders in different parents with the
            // same name compare equal.
            return String.Compare(x.Name, y.Name, m_comparisonType);
        }
    }

    /// <summary>
    /// Compares two  two FileInfo instances for an equal FullName value
    /// </summary>
	public class FileInfoFullNameComparer : IComparer<FileInfo>
	{
        // for which to compare in full then name comparer
        private StringComparison m_comparisonType;

        /// <summary>
        /// Creates a new instance with a given comparison type
        /// </summary>
        /// <param name="comparisonType">A string "type" of comparison to perform</param>
        public FileInfoFullNameComparer(StringComparison comparisonType)
        {
            m_comparisonType = comparisonType;
        }

        /// <summary>
        /// Compares two items for a their full path names.
        /// </summary>
        /// <param name="x">First FileInfo item.</param>
        /// <param name="y">Second FileInfo item.</param>
        /// <returns>Compare result (therefore >0 means not equal)</returns>
        public int Compare(FileInfo x, FileInfo y)
		{
			return String.Compare(x.FullName, y.FullName, m_comparisonType);
		}
	}

    /// <summary>
    /// Compares two FileInfo instances for an equal Name value
    /// </summary>
	public class FileInfoNameComparer : IComparer<FileInfo>
	{
        // for which to compare in name comparer
        private StringComparison m_comparisonType;

        /// <summary>
        /// Creates a new instance with a given comparison type
        /// </summary>
        /// <param name="comparisonType">A string "type" of comparison to perform</param>
        public FileInfoNameComparer(StringComparison comparisonType)
        {
            m_comparisonType = comparisonType;
        }

        /// <summary>
        /// Compares two items for a their simple names.
        /// </summary>
        /// <param name="x">First FileInfo item.</param>
        /// <param name="y">Second FileInfo item.</param>
        /// <returns>Compare result (therefore >0 means not equal)</returns>
        public int Compare(FileInfo x, FileInfo y)
		{
			// Only the file name with extension is compared, so the same name in different folders
			// compares equal.
			return String.Compare(x.Name, y.Name, m_comparisonType);
		}
	}

    /// <summary>
    /// Compares two DriveInfo instances for an equal AvailableFreeSpace value
    /// </summary>
	public class DriveInfoAvailableFreeSpaceComparer : IComparer<DriveInfo>
	{
        // Whether or not the sort is ascending or not
		private bool m_ascending;

        /// <summary>
        /// Creates a new instance with a sort preference
        /// </summary>
        /// <param name="ascending">Whether to sort ascending or not</param>
		public DriveInfoAvailableFreeSpaceComparer(bool ascending)
		{
			m_ascending = ascending;
		}

        /// <summary>
        /// Compares two items for a their free space values.
        /// </summary>
        /// <param name="x">First FileInfo item.</param>
        /// <param name="y">Second FileInfo item.</param>
        /// <returns>Compare result (therefore >0 means not equal)</returns>
        public int Compare(DriveInfo x, DriveInfo y)
		{
			// The comparison uses the sign of the difference and never returns the long itself,
			// which would overflow an int. AvailableFreeSpace can throw for a drive that is not
			// ready.
			long result = x.AvailableFreeSpace - y.AvailableFreeSpace;

			if (result == 0)
			{
				return 0;
			}
			if (!m_ascending)
			{
				// Flipping the sign inverts the order for descending sorts. Equal values stay 0 in
				// both directions.
				result *= -1;
			}
			return result < 0 ? -1 : 1;
		}
	}
}
