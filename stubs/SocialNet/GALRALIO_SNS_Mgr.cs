// Stand-in for the social network client library that 004 and 003 call as GALRALIO_SocialNet.GALRALIO_SNS_Mgr:
// sign-in, timeline, posts and replies on Twitter (type 1) and Facebook (type 0).
// No service is reached: the work is done on one plain text file whose path the phone sets (StandIn.SocialFile,
// the phone's --social option), read afresh for each request, new records appended. Each start call answers
// "success" at once and does the work off the UI thread; its *_Result() answers "" while pending, then "success"
// or the failure: "Connection Error" with the phone's network off, "LoginError" for an unknown user or a wrong
// password, "SessionError" for a session key and id that no sign-in handed to that user, "NoSuchPost" for a
// reply to a post that is not there, "cancel" once cancelled. Photos and likes are not kept ("NoPhotos").
//
// The file holds one record a line, fields separated by tabs (a tab, line break or backslash in a field is
// written \t, \n, \r, \\); <network> is twitter or facebook; a line starting with # is a comment:
//   account  <network> <user> <password> <user id> <name> <nick> <photo URL>
//   post     <id> <network> <author's user id> <Unix time> <id of the post it answers, or empty> <text>
//   session  <network> <user id> <session key> <session id>        (written by sign-in)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Phone.Net.NetworkInformation;

namespace GALRALIO_SocialNet
{
    public class GALRALIO_SNS_Mgr
    {
        const int PageSize = 20;
        readonly Dictionary<string, string> results = new Dictionary<string, string>();
        readonly Dictionary<string, object> answers = new Dictionary<string, object>();
        int generation;

        public void GALRALIO_SNS_Mgr_Initial()
        {
            lock (results) { generation++; results.Clear(); answers.Clear(); }
        }

        /// <summary>Requests still pending answer "cancel"; their work is dropped.</summary>
        public void GALRALIO_SNS_Mgr_Cancel()
        {
            lock (results)
            {
                generation++;
                foreach (var kind in results.Keys.Where(k => results[k] == "").ToList()) results[kind] = "cancel";
            }
        }

        /// <summary>Signs in; then GALRALIO_SNS_Mgr_Login() gives the session key, session id, user id and name.</summary>
        public string GALRALIO_SNS_Mgr_Login(string username, string password, int type)
        {
            return Start("login", store =>
            {
                var account = store.Accounts.FirstOrDefault(a => a.Network == Store.Network(type) && a.User == username);
                if (account == null || account.Password != password) return ("LoginError", null);
                var key = Guid.NewGuid().ToString("N");
                var id = Guid.NewGuid().ToString("N").Substring(0, 12);
                store.Append("session", account.Network, account.UserId, key, id);
                return ("success", new[] { key, id, account.UserId, account.Name });
            });
        }

        public string GALRALIO_SNS_Mgr_Login_Result() { return Result("login"); }
        public string GALRALIO_SNS_Mgr_Profile_Result() { return Result("login"); }
        public string[] GALRALIO_SNS_Mgr_Login() { return (string[])Answer("login"); }

        /// <summary>The network's posts, newest first, one page of 20 (page 1 the newest).</summary>
        public string GALRALIO_SNS_Mgr_GetList(string username, string password, int type, int pagenum, string sessionKey, string sessionID)
        {
            return Start("list", store =>
            {
                var me = store.Session(type, username, sessionKey, sessionID);
                if (me == null) return ("SessionError", null);
                var page = Page(store.Posts.Where(p => p.Network == me.Network), pagenum);
                return ("success", store.Rows(page));
            });
        }

        public string GALRALIO_SNS_Mgr_GetList_Result() { return Result("list"); }
        /// <summary>Six rows, each one field of every post: 0 id, 1 name, 2 photo URL, 3 text, 4 Unix time, 5 nick.</summary>
        public string[][] GALRALIO_SNS_Mgr_TWGetList() { return (string[][])Answer("list"); }
        /// <summary>The same six rows: 004 asks for Twitter's timeline only, so no caller reads Facebook's wall.</summary>
        public string[][] GALRALIO_SNS_Mgr_FBGetList() { return (string[][])Answer("list"); }

        public string GALRALIO_SNS_Mgr_Post(string username, string password, string userID, int type, string feed, string sessionkey, string sessionid)
        {
            return Start("post", store =>
            {
                var me = store.Session(type, username, sessionkey, sessionid);
                if (me == null || me.UserId != userID) return ("SessionError", null);
                store.AddPost(me, feed, "");
                return ("success", null);
            });
        }

        public string GALRALIO_SNS_Mgr_Post_Result() { return Result("post"); }

        /// <summary>A reply to post <paramref name="cmtid"/>, addressed to <paramref name="realName"/> (the nick it answers): kept as "@nick text".</summary>
        public string GALRALIO_SNS_Mgr_PostCmt(string username, string password, int type, string cmtid, string feed, string realName, string sessionkey, string sessionid)
        {
            return Start("postcmt", store =>
            {
                var me = store.Session(type, username, sessionkey, sessionid);
                if (me == null) return ("SessionError", null);
                if (!store.Posts.Any(p => p.Network == me.Network && p.Id == cmtid)) return ("NoSuchPost", null);
                var mention = string.IsNullOrEmpty(realName) ? "" : "@" + realName + " ";
                store.AddPost(me, (feed ?? "").StartsWith(mention) ? feed : mention + feed, cmtid);
                return ("success", null);
            });
        }

        public string GALRALIO_SNS_Mgr_PostCmt_Result() { return Result("postcmt"); }

        /// <summary>The replies to post <paramref name="cmtid"/>, newest first, a page at a time, in the six rows of the timeline.</summary>
        public string GALRALIO_SNS_Mgr_GetCmt(string username, string password, int type, string cmtid, int pagenum, string sessionkey, string sessionid)
        {
            return Start("cmt", store =>
            {
                var me = store.Session(type, username, sessionkey, sessionid);
                if (me == null) return ("SessionError", null);
                return ("success", store.Rows(Page(store.Posts.Where(p => p.Network == me.Network && p.ReplyTo == cmtid), pagenum)));
            });
        }

        public string GALRALIO_SNS_Mgr_GetCmt_Result() { return Result("cmt"); }
        public string[][] GALRALIO_SNS_Mgr_GetCmt() { return (string[][])Answer("cmt"); }

        public string GALRALIO_SNS_Mgr_GetPhoto(string username, string password, string photoid, string sessionkey, string sessionid) { return Start("photo", NoPhotos); }
        public string GALRALIO_SNS_Mgr_GetBigPhoto_Result() { return Result("photo"); }
        public string[] GALRALIO_SNS_Mgr_FBGetPhotoBigURL() { return (string[])Answer("photo"); }
        public string GALRALIO_SNS_Mgr_GetPhotoCmt(string username, string password, string photoid, int pagenum, string sessionkey, string sessionid) { return Start("photocmt", NoPhotos); }
        public string GALRALIO_SNS_Mgr_GetPhotoCmt_Result() { return Result("photocmt"); }
        public string[][] GALRALIO_SNS_Mgr_FBGetPhotoCmt() { return (string[][])Answer("photocmt"); }
        public string GALRALIO_SNS_Mgr_PostPhotoCmt(string username, string password, string photoid, string feed, string sessionkey, string sessionid) { return Start("postphotocmt", NoPhotos); }
        public string GALRALIO_SNS_Mgr_PostPhotoCmt_Result() { return Result("postphotocmt"); }
        public string GALRALIO_SNS_Mgr_PostLike(string username, string password, string likemark, string cmtid, string sessionkey, string sessionid) { return Start("like", NoPhotos); }
        public string GALRALIO_SNS_Mgr_PostLike_Result() { return Result("like"); }

        static (string, object) NoPhotos(Store store) { return ("NoPhotos", null); }

        static IEnumerable<Post> Page(IEnumerable<Post> posts, int page)
        {
            return posts.OrderByDescending(p => p.Time).ThenByDescending(p => p.Number).Skip((page - 1) * PageSize).Take(PageSize);
        }

        /// <summary>Marks the request pending and does its work off the UI thread, unless cancelled meanwhile.</summary>
        string Start(string kind, Func<Store, (string, object)> work)
        {
            int started;
            lock (results) { results[kind] = ""; answers.Remove(kind); started = generation; }
            StandIn.Device.Background(() =>
            {
                var (result, answer) = NetworkInterface.GetIsNetworkAvailable() ? Store.Use(work) : ("Connection Error", null);
                lock (results)
                    if (started == generation) { results[kind] = result; answers[kind] = answer; }
            });
            return "success";
        }

        string Result(string kind) { lock (results) return results.TryGetValue(kind, out var r) ? r : ""; }
        object Answer(string kind) { lock (results) return answers.TryGetValue(kind, out var a) ? a : null; }
    }

    class Account { internal string Network, User, Password, UserId, Name, Nick, Photo; }

    class Post
    {
        internal string Id, Network, Author, ReplyTo, Text;
        internal long Time;
        internal long Number { get { return long.TryParse(Id, out var n) ? n : 0; } }
    }

    /// <summary>The file's records as read for one request; what the request adds is appended to the file.</summary>
    class Store
    {
        static readonly object file = new object();
        readonly string path;
        readonly List<string[]> sessions = new List<string[]>();
        internal readonly List<Account> Accounts = new List<Account>();
        internal readonly List<Post> Posts = new List<Post>();

        internal static (string, object) Use(Func<Store, (string, object)> work)
        {
            lock (file) return work(new Store(StandIn.SocialFile.Path));
        }

        internal static string Network(int type) { return type == 1 ? "twitter" : "facebook"; }

        Store(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                if (line.StartsWith("#")) continue;
                var f = line.Split('\t').Select(Unescape).ToArray();
                if (f[0] == "account" && f.Length >= 8)
                    Accounts.Add(new Account { Network = f[1], User = f[2], Password = f[3], UserId = f[4], Name = f[5], Nick = f[6], Photo = f[7] });
                else if (f[0] == "post" && f.Length >= 7)
                    Posts.Add(new Post { Id = f[1], Network = f[2], Author = f[3], Time = long.Parse(f[4]), ReplyTo = f[5], Text = f[6] });
                else if (f[0] == "session" && f.Length >= 5)
                    sessions.Add(f);
            }
        }

        /// <summary>The signed-in account of that user, when a sign-in handed out that session key and id.</summary>
        internal Account Session(int type, string user, string key, string id)
        {
            var session = sessions.FirstOrDefault(s => s[1] == Network(type) && s[3] == key && s[4] == id);
            return session == null ? null : Accounts.FirstOrDefault(a => a.Network == session[1] && a.UserId == session[2] && a.User == user);
        }

        internal void AddPost(Account author, string text, string replyTo)
        {
            var id = (Posts.Select(p => p.Number).DefaultIfEmpty().Max() + 1).ToString();
            Append("post", id, author.Network, author.UserId, DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), replyTo, text ?? "");
        }

        internal void Append(params string[] fields)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            var newLine = File.Exists(path) && new FileInfo(path).Length > 0 && !File.ReadAllText(path).EndsWith("\n");
            File.AppendAllText(path, (newLine ? "\n" : "") + string.Join("\t", fields.Select(Escape)) + "\n");
        }

        Account Author(Post post) { return Accounts.FirstOrDefault(a => a.Network == post.Network && a.UserId == post.Author) ?? new Account(); }

        internal string[][] Rows(IEnumerable<Post> posts)
        {
            var list = posts.ToList();
            return new[]
            {
                list.Select(p => p.Id).ToArray(),
                list.Select(p => Author(p).Name ?? "").ToArray(),
                list.Select(p => Author(p).Photo ?? "").ToArray(),
                list.Select(p => p.Text).ToArray(),
                list.Select(p => p.Time.ToString()).ToArray(),
                list.Select(p => Author(p).Nick ?? "").ToArray(),
            };
        }

        static string Escape(string field) { return field.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string field)
        {
            return Regex.Replace(field, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value);
        }
    }
}
