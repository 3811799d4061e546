/*
 * Holds one memo's file name, recognized text, display text and date as four plain string fields.
 */
using System.IO.IsolatedStorage;


using System.Windows.Resources;

namespace Voice_to_Text
{ 
    public struct VMemo    // structure for internal Management
    {
        public string sFileName;
        public string sVRText;
        public string sVRDispText;
        public string sDate;
    }
}
