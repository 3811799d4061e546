// Stand-in for where the phone keeps an app's isolated storage: .NET's own IsolatedStorageFile is used as it is
// (it already throws IsolatedStorageException when a missing file is opened); only its root is moved into the
// phone's data folder, so that each run and test starts with its own storage.
using System.IO;
using System.Reflection;

namespace StandIn
{
    internal static class IsolatedStorageRoot
    {
        /// <summary>Points the user store (GetUserStoreForApplication) at the folder's IsolatedStorage directory.</summary>
        internal static void Use(string folder)
        {
            var helper = typeof(System.IO.IsolatedStorage.IsolatedStorageFile).Assembly.GetType("System.IO.IsolatedStorage.Helper", true);
            var root = helper.GetField("s_userRootDirectory", BindingFlags.Static | BindingFlags.NonPublic)
                ?? throw new System.MissingFieldException("System.IO.IsolatedStorage.Helper", "s_userRootDirectory");
            root.SetValue(null, Path.Combine(Path.GetFullPath(folder), "IsolatedStorage"));
        }
    }
}
