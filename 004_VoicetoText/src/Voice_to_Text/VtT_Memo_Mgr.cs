using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;

namespace Voice_to_Text
{
    /// <summary>
    /// Keeps the memos in isolated storage, one file each under MEMODIR, written and read through
    /// VtT_IsolateSpace_Mgr: the first line holds the time of the last save, the other lines the
    /// memo's text.
    /// </summary>
    public class VtT_Memo_Mgr
    {
        private const String _MemoDirectory = "MEMODIR";
        private const int _nDispLength = 30;

        private VtT_IsolateSpace_Mgr _IsoObj = new VtT_IsolateSpace_Mgr();

        /// <summary>
        /// An empty file name makes a new memo; otherwise that memo's file is overwritten. The mode
        /// tells who saves (-1 welcome, 0 dictation, -2 edited memo, -3 Back prompt); every mode is
        /// kept the same way.
        /// </summary>
        public VMemo VtT_Memo_Save(String strText, String strFileName, int nMode)
        {
            DateTime dtSaved = DateTime.Now;
            if (strFileName.Equals(""))
            {
                strFileName = VtT_Memo_NewFileName(dtSaved);
            }

            List<String> lstLines = new List<String>();
            lstLines.Add(dtSaved.ToString("o", CultureInfo.InvariantCulture));
            lstLines.AddRange(strText.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None));
            _IsoObj.VtT_Isolate_ArrSave(_MemoDirectory, strFileName, lstLines.ToArray());

            return VtT_Memo_Make(strFileName, strText, dtSaved);
        }

        public void VtT_Memo_Remove(String strFileName)
        {
            try
            {
                using (IsolatedStorageFile StoredFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    StoredFile.DeleteFile(Path.Combine(_MemoDirectory, strFileName));
                }
            }
            catch (IsolatedStorageException)
            {
                return;
            }
        }

        /// <summary>
        /// All memos, the last saved first; an empty list when there are none.
        /// </summary>
        public List<VMemo> VtT_Memo_GetList()
        {
            List<KeyValuePair<DateTime, VMemo>> lstMemo = new List<KeyValuePair<DateTime, VMemo>>();
            String[] strFiles;

            using (IsolatedStorageFile StoredFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!StoredFile.DirectoryExists(_MemoDirectory))
                {
                    return new List<VMemo>();
                }
                strFiles = StoredFile.GetFileNames(Path.Combine(_MemoDirectory, "*"));
            }

            foreach (String strFileName in strFiles)
            {
                String[] strLines = _IsoObj.VtT_Isolate_ArrLoad(_MemoDirectory, strFileName);
                if (strLines == null || strLines.Length == 0)
                {
                    continue;
                }
                DateTime dtSaved = DateTime.Parse(strLines[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                String strText = String.Join("\n", strLines, 1, strLines.Length - 1);
                lstMemo.Add(new KeyValuePair<DateTime, VMemo>(dtSaved, VtT_Memo_Make(strFileName, strText, dtSaved)));
            }

            return lstMemo.OrderByDescending(m => m.Key).ThenByDescending(m => m.Value.sFileName, StringComparer.Ordinal).Select(m => m.Value).ToList();
        }

        /// <summary>
        /// A file name from the save time that no memo has yet.
        /// </summary>
        private String VtT_Memo_NewFileName(DateTime dtSaved)
        {
            long nTicks = dtSaved.Ticks;
            using (IsolatedStorageFile StoredFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                while (StoredFile.FileExists(Path.Combine(_MemoDirectory, nTicks.ToString(CultureInfo.InvariantCulture))))
                {
                    nTicks++;
                }
            }
            return nTicks.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The list shows the first line, cut to a preview length, and the save date.
        /// </summary>
        private VMemo VtT_Memo_Make(String strFileName, String strText, DateTime dtSaved)
        {
            String strDisp = strText.Trim().Split(new[] { '\r', '\n' })[0].Trim();
            if (strDisp.Length > _nDispLength)
            {
                strDisp = strDisp.Substring(0, _nDispLength) + "...";
            }

            VMemo vmemo = new VMemo();
            vmemo.sFileName = strFileName;
            vmemo.sVRText = strText;
            vmemo.sVRDispText = strDisp;
            vmemo.sDate = dtSaved.ToString("g", CultureInfo.CurrentCulture);
            return vmemo;
        }
    }
}
