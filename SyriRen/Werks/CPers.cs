/*
 * Reads and writes a colon-separated text format: a "Version:M:M:R" header line followed by
 * records packed as ObjectId:index:Key:value. Static fields remember the version of the file last
 * read or written, and separately the version last read, so callers can branch on the file's
 * version with the Compare methods. GetNextLine returns the next data line, skipping blank and
 * comment lines. The GetParamsFromNextLine overloads split that line at its colons. All state is
 * static and shared, so ReadVersion must run before any comparison can reflect a loaded file.
 */
using System;
using System.IO;
using System.Globalization;

namespace SyriRen.Werks
{
    //This class defines the packing schemes of the values read from and written to commander.ini
    //It also defines helper functions for writing, reading and verifying the file format

    public class CPers
    {
        //Latest version information for reading/writing the ini file
        public const int LatestVersionMajor  =3;
        public const int LatestVersionMinor  =4;
        public const int LatestVersionRevision =10;
        public static System.Version LatestVersion { get { return new System.Version(CPers.LatestVersionMajor, CPers.LatestVersionMinor, CPers.LatestVersionRevision); } }
        /// <summary>
        /// Built once with colons so that ReadVersion can split what WriteVersion writes:
        /// "Version:3:4:10" yields key "Version" and the values "3", "4" and "10".
        /// </summary>
        public static readonly string LatestVersionFileString = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", LatestVersionMajor, LatestVersionMinor, LatestVersionRevision);

        //Last version of the "*.ini" or "*.bat" file that was read
        public static string FileVersionFileString { get { return string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", FileVersionMajor, FileVersionMinor, FileVersionRevision); } }
        /// <summary>
        /// Reports 0.0.0 until ReadVersion succeeds or WriteVersion runs.
        /// </summary>
        public static System.Version FileVersion { get { return new System.Version(CPers.FileVersionMajor, CPers.FileVersionMinor, CPers.FileVersionRevision); } }
        /// <summary>
        /// Only ReadVersion assigns these fields, so they keep the loaded file's version after a
        /// later WriteVersion changes the s_fileVersion fields.
        /// </summary>
        static private int s_readFileVersionMajor   =0;
        static private int s_readFileVersionMinor   =0;
        static private int s_readFileVersionRevision=0;

        //Last version read from or written to the ini file during current session of Commander
        static private int s_fileVersionMajor    =0;
        static private int s_fileVersionMinor    =0;
        static private int s_fileVersionRevision =0;
        public static int FileVersionMajor    { get { return s_fileVersionMajor   ; } }
        public static int FileVersionMinor    { get { return s_fileVersionMinor   ; } }
        public static int FileVersionRevision { get { return s_fileVersionRevision; } }

        //Read version from file
        static public bool ReadVersion(StreamReader sr)
        {
            string key, val1, val2, val3;
            // Needs at least three colons. "Version:3:4" fails here, with the version fields
            // unchanged, although the line has already been consumed from the reader.
            if (GetParamsFromNextLine(sr, out key, out val1, out val2, out val3))
            {
                if (key != "Version")
                    return false;

                try
                {
                    // int.Parse throws on text that is not a number or that overflows an int, and
                    // the catch turns that into false. Fields assigned before the failing one keep
                    // their new values. Because val3 holds everything after the third colon,
                    // "Version:3:4:10:x" fails at this step.
                    s_fileVersionMajor    =int.Parse(val1, CultureInfo.InvariantCulture);
                    s_fileVersionMinor    =int.Parse(val2, CultureInfo.InvariantCulture);
                    s_fileVersionRevision =int.Parse(val3, CultureInfo.InvariantCulture);
                    // The read-version copies are taken only after all three numbers parse.
                    s_readFileVersionMajor   =s_fileVersionMajor   ;
                    s_readFileVersionMinor   =s_fileVersionMinor   ;
                    s_readFileVersionRevision=s_fileVersionRevision;
                    return true;
                }
                catch(Exception)
                {
                    return false;
                }
            }
            else
                return false;
        }

        //***Note: In the Version statement, always use only 3 fields in .M.M.R format and not the 
        //          longer version M.M.R.B format, since future parsing of our Version statement will expect 3 only.


        //Write version in current ini/bat file.  Internally tracks version of file written.
        static public void WriteVersion(StreamWriter sw)
        {
            // After a save, CompareFileVersionToLatestVersion returns 0, while the read-version
            // fields still describe the loaded file.
            s_fileVersionMajor    =LatestVersionMajor;
            s_fileVersionMinor    =LatestVersionMinor;
            s_fileVersionRevision =LatestVersionRevision;

            sw.WriteLine("Version:"+LatestVersionFileString);
        }

        //Compare the version of our file to the incoming version
        static public int CompareFileVersionToVersion(int major, int minor, int revision)
        {
            // Compares major, then minor, then revision, and returns -1, 0 or 1. For file 3.2.15
            // against 3.4.0, the majors are equal and minor 2 < 4 gives -1; the revision is never
            // consulted.
            if(s_fileVersionMajor < major)
                return -1;
            else if(s_fileVersionMajor > major)
                return 1;
            if(s_fileVersionMinor < minor)
                return -1;
            else if(s_fileVersionMinor > minor)
                return 1;
            if(s_fileVersionRevision < revision)
                return -1;
            else if(s_fileVersionRevision > revision)
                return 1;

            return 0;
        }
        /// <summary>
        /// Uses the same ordering, but against the version last read rather than last read or
        /// written.
        /// </summary>
        static public int CompareReadFileVersionToVersion(int major, int minor, int revision)
        {
            if(s_readFileVersionMajor < major)
                return -1;
            else if(s_readFileVersionMajor > major)
                return 1;
            if(s_readFileVersionMinor < minor)
                return -1;
            else if(s_readFileVersionMinor > minor)
                return 1;
            if(s_readFileVersionRevision < revision)
                return -1;
            else if(s_readFileVersionRevision > revision)
                return 1;

            return 0;
        }

        /// <summary>
        /// Returns -1 when the file's version is older than the latest version.
        /// </summary>
        static public int CompareFileVersionToLatestVersion()
        {
            return CompareFileVersionToVersion(LatestVersionMajor, LatestVersionMinor, LatestVersionRevision);
        }

        /// <summary>
        /// Splits at the first three colons only. P4 takes the rest, so "Obj:1:Key:a:b" gives
        /// "Obj", "1", "Key" and "a:b". A missing colon returns false, and outputs filled before
        /// that point keep their values.
        /// </summary>
        public static bool GetParamsFromNextLine(StreamReader sr, out string P1, out string P2, out string P3, out string P4)
        {
            // Assigning every out parameter first leaves each of them defined on every early
            // return.
            P1=P2=P3=P4="";
            long c64;
            string strIn=GetNextLine(sr, out c64);
            if(strIn==null)
            {
                return false;
            }

            //We've got a filled input string. Separate into key/value.
            int ichMin=0;
            int ichOut=strIn.IndexOf(":", ichMin);
            if(ichOut == -1)
            {
                return false;
            }
            int cch=ichOut-ichMin;
            P1=strIn.Substring(ichMin, cch);

            //Get P2
            ichMin=ichOut+1;
            ichOut=strIn.IndexOf(":", ichMin);
            if(ichOut == -1)
            {
                return false;
            }
            cch=ichOut-ichMin;
            P2=strIn.Substring(ichMin, cch);

            //Get P3
            ichMin=ichOut+1;
            ichOut=strIn.IndexOf(":", ichMin);
            if(ichOut == -1)
            {
                return false;
            }
            cch=ichOut-ichMin;
            P3=strIn.Substring(ichMin, cch);

            //Get P4
            ichMin=ichOut+1;
            // A line ending in the third colon yields an empty P4 and still returns true.
            if(ichMin>=strIn.Length)
            {
                P4="";
            }
            else
            {
                P4=strIn.Substring(ichMin);
            }

            return true;
        }

        /// <summary>
        /// Splits only at the first colon: "a:b:c" gives "a" and "b:c". It returns false when there
        /// is no colon or when the value is empty, as with "Name:".
        /// </summary>
        public static bool GetParamsFromNextLine(StreamReader sr, out string P1, out string P2)
        {
            P1=P2="";
            long c64;
            string strIn=GetNextLine(sr, out c64);
            if(strIn==null)
            {
                return false;
            }

            //We've got a filled input string. Separate into key/value.
            int ichMin=0;
            int ichOut=strIn.IndexOf(":", ichMin);
            if(ichOut == -1)
            {
                return false;
            }
            int cch=ichOut-ichMin;
            P1=strIn.Substring(ichMin, cch);

            ichMin=ichOut+1;
            P2=strIn.Substring(ichMin);
            if(P2.Length==0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds two characters per line read, skipped lines included, for a two-character line
        /// ending that ReadLine strips from the text.
        /// </summary>
        public static string GetNextLine(StreamReader sr, out long s64CharsRead)
        {
            string strIn;

            bool fSkipLine=false;
            long s64READLINEADJUST=2;

            s64CharsRead=0;
            do
            {
                strIn=sr.ReadLine();
                if(strIn == null)
                {
                    return null;
                }

                s64CharsRead+=strIn.Length + s64READLINEADJUST;

                fSkipLine=false;
                // Only the first character is tested, so an indented comment counts as data.
                if (strIn.Length==0)
				{
					fSkipLine=true;
				}
                else if(strIn[0]=='/')
                {
                    fSkipLine=true;
                }
                else if(strIn[0]=='\\')
                {
                    fSkipLine=true;
                }
                else if(strIn[0]==';')
                {
                    fSkipLine=true;
                }
            }while(fSkipLine==true);

            // Peek looks past the returned line and consumes any following lines that begin with
            // ';', so the next call starts beyond them. Peek returns -1 at end of stream, which
            // stops the loop. Lines beginning with '/' are left here and skipped on the next call.
            bool fKeepGoing=true;
            do
            {
                int ich=sr.Peek();
                if(ich == ';')
                {
                    string strComment=sr.ReadLine();
                    if(strComment==null)
                    {
                        // A null here still returns the data line already read.
                        return strIn;
                    }
                    else
                    {
                        s64CharsRead+=strComment.Length + s64READLINEADJUST;
                    }
                }
                else
                {
                    fKeepGoing=false;
                }
            }while(fKeepGoing==true);

            return strIn;
        }


        /////////////////////////////// STATICS RELATED TO LEGACY SECTION OF COMMANDER.INI ////////////////////////////////

        static string m_strPersistenceFilename="Commander.ini";

        /// <summary>
        /// Defaults to "Commander.ini". Nothing in this class reads this filename.
        /// </summary>
        public static string strPersistenceFilename
        {
            get
            {
                return m_strPersistenceFilename;
            }

            set
            {
                m_strPersistenceFilename=value;
            }
        }

        /*
         * Packing scheme of persistence file format:
         *		ObjectId:index:Key:value
         */
        public static string FormatPersistenceRecord(PersObj persObject, string key, object value)
        {
            // Records written without an explicit index get index 1.
            return FormatPersistenceRecord(persObject, 1, key, value);
        }

        public static string FormatPersistenceRecord(PersObj persObject, int index, string key, object value)
        {
            // Invariant culture fixes number formatting, so 1.5 is written as "1.5" in every
            // locale. Colons inside key or value are not escaped. When the four-field
            // GetParamsFromNextLine reads the record back, extra colons in the value stay in P4,
            // but a colon in the key shifts the fields.
            return string.Format(CultureInfo.InvariantCulture,
                "{0}:{1}:{2}:{3}",  persObject, index, key, value);
        }
    }
}
