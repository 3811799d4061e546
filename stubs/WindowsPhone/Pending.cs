// Placeholders for types another tree owns, replaced by that tree's version at merge: stubs/SocialNet's
// GALRALIO_SocialNet.GALRALIO_SNS_Mgr (the social network client library that 003 and 004 call; only the members
// 003's APIManager calls, and until the real one is merged every request answers "fail"), and StandIn's
// IsolatedStorageRoot (where the phone keeps an app's isolated storage).
namespace GALRALIO_SocialNet
{
    public class GALRALIO_SNS_Mgr
    {
        public string GALRALIO_SNS_Mgr_Login(string username, string password, int type) { return "fail"; }
        public string GALRALIO_SNS_Mgr_Login_Result() { return "fail"; }
        public string[] GALRALIO_SNS_Mgr_Login() { return new string[3]; }
        public string GALRALIO_SNS_Mgr_Post(string username, string password, string userID, int type, string message, string sessionKey, string sessionID) { return "fail"; }
        public string GALRALIO_SNS_Mgr_Post_Result() { return "fail"; }
    }
}

namespace StandIn
{
    /// <summary>
    /// .NET's own IsolatedStorageFile is used as it is; only its root is moved into the phone's data folder, so that
    /// each run and test starts with its own storage.
    /// </summary>
    internal static class IsolatedStorageRoot
    {
        /// <summary>Points the user store (GetUserStoreForApplication) at the folder's IsolatedStorage directory.</summary>
        internal static void Use(string folder)
        {
            var helper = typeof(System.IO.IsolatedStorage.IsolatedStorageFile).Assembly.GetType("System.IO.IsolatedStorage.Helper", true);
            var root = helper.GetField("s_userRootDirectory", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                ?? throw new System.MissingFieldException("System.IO.IsolatedStorage.Helper", "s_userRootDirectory");
            root.SetValue(null, System.IO.Path.Combine(System.IO.Path.GetFullPath(folder), "IsolatedStorage"));
        }
    }
}

// Placeholders for platform types the other tree (w004) owns, replaced by its version at merge: the ProgressBar and
// PasswordBox (System.Windows.Controls) and the SMS launcher (Microsoft.Phone.Tasks.SmsComposeTask), with the members 003 uses.
namespace System.Windows.Controls
{
    public class ProgressBar : Control
    {
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ProgressBar), null);
        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
    }

    /// <summary>The password box of 003's sign-in page (w004 owns the real one).</summary>
    public class PasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox), new PropertyMetadata(""));
        public string Password { get { return (string)GetValue(PasswordProperty); } set { SetValue(PasswordProperty, value ?? ""); } }
    }
}

namespace Microsoft.Phone.Tasks
{
    public sealed class SmsComposeTask
    {
        public string To { get; set; }
        public string Body { get; set; }
        public void Show() { Launcher.Open("sms to " + To + (string.IsNullOrEmpty(Body) ? "" : " body: " + Body)); }
    }
}
