/*
 * Persists strings in the application's isolated storage and in its application settings
 * dictionary. Files live in a named directory that each save and load creates if it is absent. A
 * text file holds either one value on one line (VtT_Isolate_Save and VtT_Isolate_Load) or one
 * array element per line (VtT_Isolate_ArrSave and VtT_Isolate_ArrLoad). The FB and TW loaders read
 * a fixed set of such files from one directory into arrays, and the protected pair wraps the
 * single-line pair with ProtectedData and Base64. Storage failures are absorbed: saves just
 * return, and loads give null or "".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Shapes;
using System.IO.IsolatedStorage;
using System.IO;
using Path = System.IO.Path;
using System.Windows.Resources;
using System.Security.Cryptography;
using System.Text;



namespace Voice_to_Text
{
    /// <summary>
    /// Keeps no file state between calls: each file method opens the user store afresh in a using
    /// block and disposes it, so only _appSettings is shared across calls.
    /// </summary>
    public class VtT_IsolateSpace_Mgr
    {
        /// <summary>
        /// Writes each element of strValue on its own line and replaces any earlier content of the
        /// file, so VtT_Isolate_ArrLoad can split it back by line; for example, {"a","b"} becomes
        /// the lines a and b.
        /// </summary>
        public void VtT_Isolate_ArrSave(String strDirName, String strFileName, String[] strValue)
        {
            try
            {
                using (IsolatedStorageFile StoredFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    try
                    {
                        if (!StoredFile.DirectoryExists(strDirName))
                        {
                           StoredFile.CreateDirectory(strDirName);
                        }

                        // CreateFile makes a new empty file or empties an existing one. The
                        // FileMode.Open below then finds the file, and no tail of a longer earlier
                        // content survives after the new lines.
                        IsolatedStorageFileStream strmData = StoredFile.CreateFile(Path.Combine(strDirName, strFileName));
                        strmData.Close();

                        try
                        {
                            using (Stream strmWrite = StoredFile.OpenFile(Path.Combine(strDirName, strFileName), FileMode.Open, FileAccess.Write))
                            using (StreamWriter writer = new StreamWriter(strmWrite))
                            {
                                foreach (String str in strValue)
                                {
                                    writer.WriteLine(str);
                                }

                                writer.Close();
                            }
                        }
                        catch (IsolatedStorageException)
                        { 
                            // A failure while writing is not reported to the caller, and the file
                            // may be left empty or partly written.
                            return;
                        }
                    }
                    catch (IsolatedStorageException)
                    {
                        return;
                    }
                }
            }
            catch (IsolatedStorageException)
            { 
               return;
            }
        }

        /// <summary>
        /// Returns the file's lines in order, or null when the store raises
        /// IsolatedStorageException. Callers must tell null apart from an empty array, which is
        /// what an empty file gives.
        /// </summary>
        public String[] VtT_Isolate_ArrLoad(String strDirName, String strFileName)
        {
            List<string> strArrData = new List<string>();

            try
            {
                using (IsolatedStorageFile StoredFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    try
                    {
                        if (!StoredFile.DirectoryExists(strDirName))
                        {
                            StoredFile.CreateDirectory(strDirName);
                        }

                        try
                        {
                            using (Stream strmRead = StoredFile.OpenFile(Path.Combine(strDirName, strFileName), FileMode.Open, FileAccess.Read))
                            using (StreamReader reader = new StreamReader(strmRead))
                            {
                                // Peek returns -1 at the end of the stream, which ends the loop;
                                // ReadLine drops the line terminators.
                                while (reader.Peek() > 0)
                                {
                                    strArrData.Add(reader.ReadLine());
                                }
                            }
                        }
                        catch (IsolatedStorageException)
                        {
                            return null;
                        }
                    }
                    catch (IsolatedStorageException)
                    {
                        return null;
                    }
                }
            }
            catch (IsolatedStorageException)
            {
                return null;
            }

            return strArrData.ToArray();
        }


        /// <summary>
        /// Loads thirteen arrays from FBLISTDIR into fixed slots, from 0 for ID to 12 for NickName,
        /// so callers index the result by this order. Any slot is null when its own file load
        /// failed.
        /// </summary>
        public String[][] VtT_Isolate_FBArrLoad()
        {
            String[][] strArrData = new String[13][];

            try
            {
                strArrData[0] = VtT_Isolate_ArrLoad("FBLISTDIR", "ID");
                strArrData[1] = VtT_Isolate_ArrLoad("FBLISTDIR", "Name");
                strArrData[2] = VtT_Isolate_ArrLoad("FBLISTDIR", "Photo");
                strArrData[3] = VtT_Isolate_ArrLoad("FBLISTDIR", "Feed");
                strArrData[4] = VtT_Isolate_ArrLoad("FBLISTDIR", "Date");
                strArrData[5] = VtT_Isolate_ArrLoad("FBLISTDIR", "CmtCnt");
                strArrData[6] = VtT_Isolate_ArrLoad("FBLISTDIR", "LikeCnt");
                strArrData[7] = VtT_Isolate_ArrLoad("FBLISTDIR", "AttID");
                strArrData[8] = VtT_Isolate_ArrLoad("FBLISTDIR", "AttPhoto");
                strArrData[9] = VtT_Isolate_ArrLoad("FBLISTDIR", "AttDesc");
                strArrData[10] = VtT_Isolate_ArrLoad("FBLISTDIR", "AttCnt");
                strArrData[11] = VtT_Isolate_ArrLoad("FBLISTDIR", "Album");
                strArrData[12] = VtT_Isolate_ArrLoad("FBLISTDIR", "NickName");
            }
            catch (IsolatedStorageException)
            {
                return null;
            }

            return strArrData;
        }

        /// <summary>
        /// Works like the FB loader for six files in TWLISTDIR. It returns the array even after an
        /// exception, and the slots not filled stay null.
        /// </summary>
        public String[][] VtT_Isolate_TWArrLoad()
        {
            String[][] strArrData = new String[6][];

            try
            {
                strArrData[0] = VtT_Isolate_ArrLoad("TWLISTDIR", "ID");
                strArrData[1] = VtT_Isolate_ArrLoad("TWLISTDIR", "Name");
                strArrData[2] = VtT_Isolate_ArrLoad("TWLISTDIR", "Photo");
                strArrData[3] = VtT_Isolate_ArrLoad("TWLISTDIR", "Feed");
                strArrData[4] = VtT_Isolate_ArrLoad("TWLISTDIR", "Date");
                strArrData[5] = VtT_Isolate_ArrLoad("TWLISTDIR", "NickName");
            }
            catch (IsolatedStorageException)
            {
            }

            return strArrData;
        }

        /// <summary>
        /// Returns only the first line of the file. An empty file makes ReadLine give null, which
        /// is turned into "". A store failure also gives "", so an empty stored value and a failed
        /// read look the same.
        /// </summary>
        public String VtT_Isolate_Load(String strDirName, String strFileName)
        {
            String strData = String.Empty;

            try
            {
                using (IsolatedStorageFile StoredFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!StoredFile.DirectoryExists(strDirName))
                    {
                        StoredFile.CreateDirectory(strDirName);
                    }

                    try
                    {
                        using (Stream strmRead = StoredFile.OpenFile(Path.Combine(strDirName, strFileName), FileMode.Open, FileAccess.Read))
                        using (StreamReader reader = new StreamReader(strmRead))
                        {
                            strData = reader.ReadLine();
                            if (strData == null)
                            {
                                strData = "";
                            }
                        }
                    }
                    catch (IsolatedStorageException)
                    {
                        return "";
                    }
                }
            }
            catch (IsolatedStorageException)
            {
                return "";
            }

            return strData;
        }

        /// <summary>
        /// Replaces the file with strValue followed by a line terminator, so VtT_Isolate_Load
        /// returns strValue when strValue contains no line break.
        /// </summary>
        public void VtT_Isolate_Save(String strDirName, String strFileName, String strValue)
        {
            try
            {
                using (IsolatedStorageFile StoredFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    try
                    {
                        if (!StoredFile.DirectoryExists(strDirName))
                        {
                            StoredFile.CreateDirectory(strDirName);
                        }

                        IsolatedStorageFileStream strmData = StoredFile.CreateFile(Path.Combine(strDirName, strFileName));
                        strmData.Close();

                        try
                        {
                            using (Stream strmWrite = StoredFile.OpenFile(Path.Combine(strDirName, strFileName), FileMode.Open, FileAccess.Write))
                            using (StreamWriter writer = new StreamWriter(strmWrite))
                            {
                                writer.WriteLine(strValue);
                                writer.Close();
                            }
                        }
                        catch (IsolatedStorageException)
                        {
                            return;
                        }
                    }
                    catch (IsolatedStorageException)
                    {
                        return;
                    }
                }
            }
            catch (IsolatedStorageException)
            {
               return; 
            }
        }

        /// <summary>
        /// Stores a secret such as a password encrypted with ProtectedData, as one Base64 line.
        /// </summary>
        public void VtT_Isolate_SaveProtected(String strDirName, String strFileName, String strValue)
        {
            // The steps run in this order: UTF-8 bytes, then ProtectedData.Protect with no extra
            // entropy, then Base64, which keeps the encrypted bytes on one text line.
            VtT_Isolate_Save(strDirName, strFileName, Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(strValue), null)));
        }

        /// <summary>
        /// Reads back a secret stored by VtT_Isolate_SaveProtected. A missing file, or a value this
        /// phone cannot decrypt, gives "".
        /// </summary>
        public String VtT_Isolate_LoadProtected(String strDirName, String strFileName)
        {
            try
            {
                // Reverses the save steps: Base64 decode, Unprotect with the same null entropy,
                // then UTF-8 decode. FormatException covers text that is not Base64, and
                // CryptographicException covers data that does not decrypt.
                byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(VtT_Isolate_Load(strDirName, strFileName)), null);
                return Encoding.UTF8.GetString(plain, 0, plain.Length);
            }
            catch (FormatException)
            {
                return "";
            }
            catch (CryptographicException)
            {
                return "";
            }
        }

        /// <summary>
        /// Key-value store shared by the setting methods below; values are written as strings and
        /// read back with a String cast.
        /// </summary>
        private IsolatedStorageSettings _appSettings = IsolatedStorageSettings.ApplicationSettings;

        /// <summary>
        /// Adds only new keys. Add throws ArgumentException for an existing key, which is
        /// swallowed, so the stored value stays as it was; use VtT_Isolate_ChangeSetting to
        /// overwrite.
        /// </summary>
        public void VtT_Isolate_AddSetting(String strName, String strValue)
        {
            try
            {
                _appSettings.Add(strName, strValue);
            }
            catch (ArgumentException)
            {
                return;
            }
        }

        public String VtT_Isolate_RetriveSetting(String strName)
        {
            String strValue = String.Empty;

            try
            {
                // A missing key throws KeyNotFoundException, and the method then returns "".
                strValue = (String)_appSettings[strName];
            }
            catch (KeyNotFoundException)
            {
                return "";
            }
            
            return strValue;
        }

        public void VtT_Isolate_ChangeSetting(String strName, String strValue)
        {
            try
            {
                // The indexer adds the key when it is absent and overwrites the value when it is
                // present.
                _appSettings[strName] = strValue;
            }
            catch (ArgumentException)
            {
                return;
            }
        }

        public void VtT_Isolate_DelSetting(String strName)
        {
            try
            {
                _appSettings.Remove(strName);
            }
            catch (ArgumentException)
            {
                return;
            }
        }

    }

}
