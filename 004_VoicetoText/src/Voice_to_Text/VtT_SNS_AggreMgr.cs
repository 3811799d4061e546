/*
 * Turns each social-network request into a start call plus a once-a-second poll, and reports the
 * outcome through static events. A public start method clears whatever was pending, re-initializes
 * the shared manager and sends the request. Only when that call answers "success" does it arm the
 * shared DispatcherTimer with the Tick handler for that request kind. Each handler reads the
 * matching result string, treats an empty string as not ready and re-arms, and otherwise maps the
 * text to a status word, fetching the payload on "success". _nCount, _boolResult and _gType are
 * shared fields, so a new start method silently replaces the request being polled.
 */
using System;
using System.Windows.Threading;
using GALRALIO_SocialNet;

namespace Voice_to_Text
{
    /// <summary>
    /// Callback shapes for the static events below; strResult carries the mapped status word, and
    /// in this class every array argument is null on any outcome other than "success".
    /// </summary>
    public delegate void VtT_SNS_AggreMgrLoginResult(string strResult, string[] BasicInfo);
    public delegate void VtT_SNS_AggreTWMgrGetListResult(string strResult, string[][] strTW);
    public delegate void VtT_SNS_AggreFBMgrGetListResult(string strResult, string[][] strFB);
    public delegate void VtT_SNS_AggreFBMgrGetPhotoResult(string strResult, string[] strPhoto);
    public delegate void VtT_SNS_AggreFBMgrGetPhotoCmtResult(string strResult, string[][] strPhotoCmt);
    public delegate void VtT_SNS_AggreFBMgrPostPhotoCmtResult(string strResult);
    public delegate void VtT_SNS_AggreMgrGetCmtResult(string strResult, string[][] strCmt);
    public delegate void VtT_SNS_AggreMgrPostCmtResult(string strResult);
    public delegate void VtT_SNS_AggreMgrPostLikeResult(string strResult);

    /// <summary>
    /// Wraps GALRALIO_SNS_Mgr so each network request is a start call followed by a one-second
    /// polling loop on a shared DispatcherTimer. Only one request is tracked at a time: every start
    /// method cancels and re-initializes _snsMgr, and each *_ResultTimer method resets the shared
    /// counter.
    /// </summary>
    public class VtT_SNS_AggreMgr
    {
        /// <summary>
        /// Created once in the constructor and reused for every request; each start method calls
        /// the cancel method and GALRALIO_SNS_Mgr_Initial on it before sending anything.
        /// </summary>
        private GALRALIO_SNS_Mgr _snsMgr = null;
        /// <summary>
        /// Number of ticks before a poll gives up. With the 1000 ms interval that is about 120
        /// seconds, plus the time spent inside each poll, because the timer is stopped while a tick
        /// is handled.
        /// </summary>
        private int _nLimitTime = 120;
        /// <summary>
        /// Gate checked at the top of every Tick handler. It is set true by each start method and
        /// on each re-arm, and cleared while a tick is processed. It stays false after a final
        /// result or a timeout, so a late tick returns at once.
        /// </summary>
        private bool _boolResult = true;
        /// <summary>
        /// One timer for all nine request kinds; which handler runs depends only on which one is
        /// currently attached to Tick.
        /// </summary>
        private DispatcherTimer _sTimer = null;
        /// <summary>
        /// Ticks seen for the current request, zeroed by each *_ResultTimer method. It is compared
        /// with _nLimitTime by equality, which works because it starts at zero and grows by exactly
        /// one per tick.
        /// </summary>
        private int _nCount = 0;
        private const int _NumOfTwitter = 140;

        /// <summary>
        /// Static, so subscriptions are shared by every instance of the class; each event is raised
        /// from a Tick handler, never from the start methods.
        /// </summary>
        public static event VtT_SNS_AggreMgrLoginResult VtT_SNS_AggreMgrLoginResultShow;
        public static event VtT_SNS_AggreTWMgrGetListResult VtT_SNS_AggreTWMgrGetListResultShow;
        public static event VtT_SNS_AggreFBMgrGetListResult VtT_SNS_AggreFBMgrGetListResultShow;
        public static event VtT_SNS_AggreFBMgrGetPhotoResult VtT_SNS_AggreFBMgrGetPhotoResultShow;
        public static event VtT_SNS_AggreFBMgrGetPhotoCmtResult VtT_SNS_AggreFBMgrGetPhotoCmtResultShow;
        public static event VtT_SNS_AggreMgrGetCmtResult VtT_SNS_AggreMgrGetCmtResultShow;
        /// <summary>
        /// Raised by the Posting, PostCmt and PostPhotoCmt polls alike, so a subscriber cannot tell
        /// from the event alone which of those requests finished.
        /// </summary>
        public static event VtT_SNS_AggreMgrPostCmtResult VtT_SNS_AggreMgrPostCmtResultShow;
        public static event VtT_SNS_AggreMgrPostLikeResult VtT_SNS_AggreMgrPostLikeResultShow;

        
        /// <summary>
        /// Request type remembered by GetList so its Tick handler can pick the event: 1 routes to
        /// the TW list event, any other value to the FB list event.
        /// </summary>
        private int _gType = 0;

        /// <summary>
        /// The null check always passes for a new object, since the field starts null. The timer is
        /// built with a one-second interval but has no handler until a request is started.
        /// </summary>
        public VtT_SNS_AggreMgr()
        {
            if (_snsMgr == null)
            {
                _snsMgr = new GALRALIO_SNS_Mgr();
                _sTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000) };
            }
        }

        #region Cancel
        /// <summary>
        /// Stops the timer and detaches all nine Tick handlers, whichever one is attached; removing
        /// a handler that was not added has no effect, so this can run with nothing pending. It
        /// leaves _boolResult and _nCount alone; the next start method and its *_ResultTimer call
        /// reset those.
        /// </summary>
        public void GALRALIO_VtT_SNS_Cancel()
        {
            _snsMgr.GALRALIO_SNS_Mgr_Cancel();
            _sTimer.Stop();
            _sTimer.Tick -= SNSLogin_ResultTimer_Complete;
            _sTimer.Tick -= SNSPost_ResultTimer_Complete;
            _sTimer.Tick -= SNSGetList_ResultTimer_Complete;

            _sTimer.Tick -= SNSGetPhoto_ResultTimer_Complete;
            _sTimer.Tick -= SNSGetCmt_ResultTimer_Complete;
            _sTimer.Tick -= SNSPostCmt_ResultTimer_Complete;
            _sTimer.Tick -= SNSGetPhotoCmt_ResultTimer_Complete;
            _sTimer.Tick -= SNSPostPhotoCmt_ResultTimer_Complete;
            _sTimer.Tick -= SNSPostLike_ResultTimer_Complete;
        }

        #endregion

        #region PostLike

        /// <summary>
        /// Returns the immediate string from the manager's start call. Only "success" leads to
        /// polling; any other value is handed straight back and no event is raised for it.
        /// </summary>
        public string GALRALIO_VtT_SNS_PostLike(string username, string password, string likemark, string cmtid, string sessionkey, string sessionid)
        {
            // Cancel then Initial clears any earlier request, its polling handler included, before
            // this one is sent, since the timer and the manager are shared by all requests.
            GALRALIO_VtT_SNS_Cancel();
            _snsMgr.GALRALIO_SNS_Mgr_Initial();

            // Need to check available time until waiting for reply.
            _boolResult = true;

            string strResult = _snsMgr.GALRALIO_SNS_Mgr_PostLike(username, password, likemark, cmtid, sessionkey, sessionid);

            // Polling is armed only for a "success" start; otherwise the timer stays stopped from
            // the cancel above, and the caller must act on the returned string.
            if (strResult.Equals("success"))
            {
                this.SNSPostLike_ResultTimer();
            }

            return strResult;
        }

        /// <summary>
        /// Zeroes the tick count before attaching the handler, so the timeout limit applies afresh
        /// to this request.
        /// </summary>
        private void SNSPostLike_ResultTimer()
        {
            /* count reset */
            _nCount = 0;
            _sTimer.Tick += SNSPostLike_ResultTimer_Complete;
            _sTimer.Start();
        }

        #region DisptcherTimer_Complete

        /// <summary>
        /// Stop and detach come first, so this handler cannot run again until it re-arms itself
        /// below. Trace: tick 1 reads "", so _nCount becomes 1 and the handler re-attaches. If tick
        /// 5 then reads "success", the event fires once with "success", nothing re-arms, and the
        /// timer stays stopped with _boolResult false.
        /// </summary>
        private void SNSPostLike_ResultTimer_Complete(object sender, EventArgs e)
        {
            _sTimer.Stop();
            _sTimer.Tick -= SNSPostLike_ResultTimer_Complete;

            if (!_boolResult)
            {
                return;
            }
            // Cleared for the length of this poll and restored only on the re-arm path, so after
            // any final outcome a stray tick leaves at the check above.
            _boolResult = false;

            string strResult = string.Empty;

            strResult = _snsMgr.GALRALIO_SNS_Mgr_PostLike_Result();

            // Counted after the result is read, so on the 120th tick "timeout" is reported even if
            // that read returned a final answer.
            _nCount++;
            if (_nCount == _nLimitTime)
            {
                VtT_SNS_AggreMgrPostLikeResultShow("timeout");
                return;
            }

            // An empty string means no reply yet; any other string is final and ends polling for
            // this request.
            if (!strResult.Equals(""))
            {
                if (strResult.Equals("success"))
                {
                    VtT_SNS_AggreMgrPostLikeResultShow("success");
                }
                else
                {
                    // Maps the manager's "Connection Error" text to "connectfail"; "cancel" passes
                    // through, and every other non-empty string becomes "fail".
                    if (strResult.Equals("Connection Error"))
                    {
                        VtT_SNS_AggreMgrPostLikeResultShow("connectfail");
                    }

                    else if (strResult.Equals("cancel"))
                    {
                        VtT_SNS_AggreMgrPostLikeResultShow("cancel");
                    }
                    else
                    {
                        VtT_SNS_AggreMgrPostLikeResultShow("fail");
                    }

                }
            }
            else
            {
                // Re-arms for another one-second wait. _boolResult is restored last so that the
                // next tick passes the gate.
                _sTimer.Tick += SNSPostLike_ResultTimer_Complete;
                _sTimer.Start();
                _boolResult = true;
            }
        }

        #endregion

        #endregion

        #region PostPhotoCommenting

        /// <summary>
        /// Same start-and-poll pattern as PostLike, but completion is reported through
        /// VtT_SNS_AggreMgrPostCmtResultShow.
        /// </summary>
        public string GALRALIO_VtT_SNS_PostPhotoCmt(string username, string password, string photoid, string feed, string sessionkey, string sessionid)
        {
            GALRALIO_VtT_SNS_Cancel();
            _snsMgr.GALRALIO_SNS_Mgr_Initial();

            // Need to check available time until waiting for reply.
            _boolResult = true;

            string strResult = _snsMgr.GALRALIO_SNS_Mgr_PostPhotoCmt(username, password, photoid, feed, sessionkey, sessionid);

            if (strResult.Equals("success"))
            {
                this.SNSPostPhotoCmt_ResultTimer();
            }

            return strResult;
        }

        /// <summary>
        /// Arms the shared timer for the photo-comment poll with a fresh tick count.
        /// </summary>
        private void SNSPostPhotoCmt_ResultTimer()
        {
            /* count reset */
            _nCount = 0;
            _sTimer.Tick += SNSPostPhotoCmt_ResultTimer_Complete;
            _sTimer.Start();
        }

        #region DisptcherTimer_Complete

        /// <summary>
        /// Polls GALRALIO_SNS_Mgr_PostPhotoCmt_Result; every outcome, timeout included, goes to the
        /// comment-post event with no payload.
        /// </summary>
        private void SNSPostPhotoCmt_ResultTimer_Complete(object sender, EventArgs e)
        {
            _sTimer.Stop();
            _sTimer.Tick -= SNSPostPhotoCmt_ResultTimer_Complete;

            if (!_boolResult)
            {
                return;
            }
            _boolResult = false;

            string strResult = string.Empty;

            strResult = _snsMgr.GALRALIO_SNS_Mgr_PostPhotoCmt_Result();

            _nCount++;
            // Reaching the limit returns without re-arming, so the timer stays stopped and
            // _boolResult stays false until a new start method runs.
            if (_nCount == _nLimitTime)
            {
                VtT_SNS_AggreMgrPostCmtResultShow("timeout");
                return;
            }

            if (!strResult.Equals(""))
            {
                if (strResult.Equals("success"))
                {
                    VtT_SNS_AggreMgrPostCmtResultShow("success");
                }
                else
                {
                    if (strResult.Equals("Connection Error"))
                    {
                        VtT_SNS_AggreMgrPostCmtResultShow("connectfail");
                    }

                    else if (strResult.Equals("cancel"))
                    {
                        VtT_SNS_AggreMgrPostCmtResultShow("cancel");
                    }
                    else
                    {
                        VtT_SNS_AggreMgrPostCmtResultShow("fail");
                    }

                }
            }
            else
            {
                // Each re-arm attaches exactly one copy of this handler, because the handler
                // detached itself at the top of the tick.
                _sTimer.Tick += SNSPostPhotoCmt_ResultTimer_Complete;
                _sTimer.Start();
                _boolResult = true;
            }
        }

        #endregion

        #endregion
        
        #region PostCommenting

        /// <summary>
        /// type is only forwarded to the manager; unlike GetList, this class does not keep it, so
        /// every outcome goes to the single comment-post event.
        /// </summary>
        public string GALRALIO_VtT_SNS_PostCmt(string username, string password, int type, string cmtid, string feed, string realName, string sessionkey, string sessionid)
        {
            GALRALIO_VtT_SNS_Cancel();
            _snsMgr.GALRALIO_SNS_Mgr_Initial();

            // Need to check available time until waiting for reply.
            _boolResult = true;

            string strResult = _snsMgr.GALRALIO_SNS_Mgr_PostCmt(username, password, type, cmtid, feed, realName, sessionkey, sessionid);

            if (strResult.Equals("success"))
            {
                this.SNSPostCmt_ResultTimer();
            }

            return strResult;
        }

        private void SNSPostCmt_ResultTimer()
        {
            /* count reset */
            _nCount = 0;
            _sTimer.Tick += SNSPostCmt_ResultTimer_Complete;
            _sTimer.Start();
        }

        #region DisptcherTimer_Complete

        /// <summary>
        /// Same state machine as the other handlers; it reports only a status word, and no data is
        /// fetched after "success".
        /// </summary>
        private void SNSPostCmt_ResultTimer_Complete(object sender, EventArgs e)
        {
            _sTimer.Stop();
            _sTimer.Tick -= SNSPostCmt_ResultTimer_Complete;

            if (!_boolResult)
            {
                return;
            }
            _boolResult = false;

            string strResult = string.Empty;

            // Each handler must read the result accessor that matches its start call; here that is
            // GALRALIO_SNS_Mgr_PostCmt_Result.
            strResult = _snsMgr.GALRALIO_SNS_Mgr_PostCmt_Result();

            _nCount++;
            if (_nCount == _nLimitTime)
            {
                VtT_SNS_AggreMgrPostCmtResultShow("timeout");
                return;
            }

            if (!strResult.Equals(""))
            {
                if (strResult.Equals("success"))
                {
                    VtT_SNS_AggreMgrPostCmtResultShow("success");
                }
                else
                {
                    if (strResult.Equals("Connection Error"))
                    {
                        VtT_SNS_AggreMgrPostCmtResultShow("connectfail");
                    }

                    else if (strResult.Equals("cancel"))
                    {
                        VtT_SNS_AggreMgrPostCmtResultShow("cancel");
                    }
                    else
                    {
                        VtT_SNS_AggreMgrPostCmtResultShow("fail");
                    }

                }
            }
            else
            {
                _sTimer.Tick += SNSPostCmt_ResultTimer_Complete;
                _sTimer.Start();
                _boolResult = true;
            }
        }

        #endregion

        #endregion

        #region GetCommenting

        /// <summary>
        /// Starts a comment fetch; the comments themselves arrive later through
        /// VtT_SNS_AggreMgrGetCmtResultShow, not through the returned string.
        /// </summary>
        public string GALRALIO_VtT_SNS_GetCmt(string username, string password, int type, string cmtid, int pagenum, string sessionkey, string sessionid)
        {
            GALRALIO_VtT_SNS_Cancel();
            _snsMgr.GALRALIO_SNS_Mgr_Initial();

            // Need to check available time until waiting for reply.
            _boolResult = true;

            string strResult = _snsMgr.GALRALIO_SNS_Mgr_GetCmt(username, password, type, cmtid, pagenum, sessionkey, sessionid);

            if (strResult.Equals("success"))
            {
                this.SNSGetCmt_ResultTimer();
            }

            return strResult;
        }

        private void SNSGetCmt_ResultTimer()
        {
            /* count reset */
            _nCount = 0;
            _sTimer.Tick += SNSGetCmt_ResultTimer_Complete;
            _sTimer.Start();
        }

        #region DisptcherTimer_Complete

        /// <summary>
        /// Fetching handler: on "success" it reads the comment array from the manager before
        /// raising the event. Every other outcome sends null.
        /// </summary>
        private void SNSGetCmt_ResultTimer_Complete(object sender, EventArgs e)
        {
            _sTimer.Stop();
            _sTimer.Tick -= SNSGetCmt_ResultTimer_Complete;

            if (!_boolResult)
            {
                return;
            }
            _boolResult = false;

            string strResult = string.Empty;

            strResult = _snsMgr.GALRALIO_SNS_Mgr_GetCmt_Result();

            _nCount++;
            if (_nCount == _nLimitTime)
            {
                VtT_SNS_AggreMgrGetCmtResultShow("timeout", null);
                return;
            }

            if (!strResult.Equals(""))
            {
                if (strResult.Equals("success"))
                {
                    // The payload is read only after the result string says "success", and it is
                    // passed to subscribers as returned.
                    var WallPost = _snsMgr.GALRALIO_SNS_Mgr_GetCmt();
                    VtT_SNS_AggreMgrGetCmtResultShow("success", WallPost);
                }
                else
                {
                    if (strResult.Equals("Connection Error"))
                    {
                        VtT_SNS_AggreMgrGetCmtResultShow("connectfail", null);
                    }

                    else if (strResult.Equals("cancel"))
                    {
                        VtT_SNS_AggreMgrGetCmtResultShow("cancel", null);
                    }
                    else
                    {
                        VtT_SNS_AggreMgrGetCmtResultShow("fail", null);
                    }

                }
            }
            else
            {
                _sTimer.Tick += SNSGetCmt_ResultTimer_Complete;
                _sTimer.Start();
                _boolResult = true;
            }
        }

        #endregion

        #endregion

        #region GetPhotoComment

        /// <summary>
        /// Photo-comment fetch; results arrive through VtT_SNS_AggreFBMgrGetPhotoCmtResultShow as a
        /// two-dimensional array, or null on any other outcome.
        /// </summary>
        public string GALRALIO_VtT_SNS_GetPhotoCmt(string username, string password, string photoid, int pagenum, string sessionkey, string sessionid)
        {
            GALRALIO_VtT_SNS_Cancel();
            _snsMgr.GALRALIO_SNS_Mgr_Initial();

            // Need to check available time until waiting for reply.
            _boolResult = true;

            string strResult = _snsMgr.GALRALIO_SNS_Mgr_GetPhotoCmt(username, password, photoid, pagenum, sessionkey, sessionid);

            if (strResult.Equals("success"))
            {
                this.SNSGetPhotoCmt_ResultTimer();
            }

            return strResult;
        }

        private void SNSGetPhotoCmt_ResultTimer()
        {
            /* count reset */
            _nCount = 0;
            _sTimer.Tick += SNSGetPhotoCmt_ResultTimer_Complete;
            _sTimer.Start();
        }

        #region DisptcherTimer_Complete

        /// <summary>
        /// Polls GALRALIO_SNS_Mgr_GetPhotoCmt_Result, and on "success" reads the array from
        /// GALRALIO_SNS_Mgr_FBGetPhotoCmt.
        /// </summary>
        private void SNSGetPhotoCmt_ResultTimer_Complete(object sender, EventArgs e)
        {
            _sTimer.Stop();
            _sTimer.Tick -= SNSGetPhotoCmt_ResultTimer_Complete;

            if (!_boolResult)
            {
                return;
            }
            _boolResult = false;

            string strResult = string.Empty;

            strResult = _snsMgr.GALRALIO_SNS_Mgr_GetPhotoCmt_Result();

            _nCount++;
            if (_nCount == _nLimitTime)
            {
                VtT_SNS_AggreFBMgrGetPhotoCmtResultShow("timeout", null);
                return;
            }

            if (!strResult.Equals(""))
            {
                if (strResult.Equals("success"))
                {
                    var WallPost = _snsMgr.GALRALIO_SNS_Mgr_FBGetPhotoCmt();
                    VtT_SNS_AggreFBMgrGetPhotoCmtResultShow("success", WallPost);
                }
                else
                    if (strResult.Equals("Connection Error"))
                {
                    VtT_SNS_AggreFBMgrGetPhotoCmtResultShow("connectfail", null);
                }

                else if (strResult.Equals("cancel"))
                {
                    VtT_SNS_AggreFBMgrGetPhotoCmtResultShow("cancel", null);
                }
                else
                {
                    VtT_SNS_AggreFBMgrGetPhotoCmtResultShow("fail", null);
                }
            }
            else
            {
                _sTimer.Tick += SNSGetPhotoCmt_ResultTimer_Complete;
                _sTimer.Start();
                _boolResult = true;
            }
        }

        #endregion

        #endregion

        #region GetPhoto

        /// <summary>
        /// The start call here is GetPhoto, while the handler below polls the big-photo result
        /// accessor and reads the big-photo URL array.
        /// </summary>
        public string GALRALIO_VtT_SNS_GetPhoto(string username, string password, string photoid, string sessionkey, string sessionid)
        {
            GALRALIO_VtT_SNS_Cancel();
            _snsMgr.GALRALIO_SNS_Mgr_Initial();

            /* Need to check available time until waiting for reply. */
            _boolResult = true;

            string strResult = _snsMgr.GALRALIO_SNS_Mgr_GetPhoto(username, password, photoid, sessionkey, sessionid);

            if (strResult.Equals("success"))
            {
                this.SNSGetPhoto_ResultTimer();
            }

            return strResult;
        }

        private void SNSGetPhoto_ResultTimer()
        {
            /* count reset */
            _nCount = 0;
            _sTimer.Tick += SNSGetPhoto_ResultTimer_Complete;
            _sTimer.Start();
        }

        #region DisptcherTimer_Complete

        private void SNSGetPhoto_ResultTimer_Complete(object sender, EventArgs e)
        {
            _sTimer.Stop();
            _sTimer.Tick -= SNSGetPhoto_ResultTimer_Complete;

            if (!_boolResult)
            {
                return;
            }
            _boolResult = false;

            string strResult = string.Empty;

            // Polls GALRALIO_SNS_Mgr_GetBigPhoto_Result; on "success",
            // GALRALIO_SNS_Mgr_FBGetPhotoBigURL supplies a one-dimensional array for the event.
            strResult = _snsMgr.GALRALIO_SNS_Mgr_GetBigPhoto_Result();

            _nCount++;
            if (_nCount == _nLimitTime)
            {
                VtT_SNS_AggreFBMgrGetPhotoResultShow("timeout", null);
                return;
            }

            if (!strResult.Equals(""))
            {
                if (strResult.Equals("success"))
                {
                    string[] spPhoto = _snsMgr.GALRALIO_SNS_Mgr_FBGetPhotoBigURL();
                    VtT_SNS_AggreFBMgrGetPhotoResultShow("success", spPhoto);
                }
                else
                    if (strResult.Equals("Connection Error"))
                {
                    VtT_SNS_AggreFBMgrGetPhotoResultShow("connectfail", null);
                }

                else if (strResult.Equals("cancel"))
                {
                    VtT_SNS_AggreFBMgrGetPhotoResultShow("cancel", null);
                }
                else
                {
                    VtT_SNS_AggreFBMgrGetPhotoResultShow("fail", null);
                }
            }
            else
            {
                _sTimer.Tick += SNSGetPhoto_ResultTimer_Complete;
                _sTimer.Start();
                _boolResult = true;
            }
        }

        #endregion

        #endregion

        #region GetListing

        /// <summary>
        /// Stores type in _gType before sending, because the Tick handler needs it to choose
        /// between the TW and FB events. Only the GetList handler reads _gType, and a new GetList
        /// overwrites it.
        /// </summary>
        public string GALRALIO_VtT_SNS_GetList(string username, string password, int type, int pagenum, string sessionKey, string sessionID)
        {
            GALRALIO_VtT_SNS_Cancel();
            _snsMgr.GALRALIO_SNS_Mgr_Initial();

            _boolResult = true;
            _gType = type;
            string strResult = _snsMgr.GALRALIO_SNS_Mgr_GetList(username, password, type, pagenum, sessionKey, sessionID);

            if (strResult.Equals("success"))
            {
                this.SNSGetList_ResultTimer();
            }

            return strResult;
        }

        private void SNSGetList_ResultTimer()
        {
            /* count reset */
            _nCount = 0;
            _sTimer.Tick += SNSGetList_ResultTimer_Complete;
            _sTimer.Start();
        }

        #region DisptcherTimer_Complete

        /// <summary>
        /// Same polling steps as the other handlers, but every outcome branches on _gType, so each
        /// status is raised on exactly one of two events.
        /// </summary>
        private void SNSGetList_ResultTimer_Complete(object sender, EventArgs e)
        {
            _sTimer.Stop();
            _sTimer.Tick -= SNSGetList_ResultTimer_Complete;

            if (!_boolResult)
            {
                return;
            }
            _boolResult = false;

            string strResult = string.Empty;

            strResult = _snsMgr.GALRALIO_SNS_Mgr_GetList_Result();

            _nCount++;
            if (_nCount == _nLimitTime)
            {
                // Type 1 gets the TW event and every other type the FB event, for timeout, errors
                // and cancel too; for example, type 2 with a "Connection Error" result raises the
                // FB event with "connectfail".
                if (_gType == 1)
                {
                    VtT_SNS_AggreTWMgrGetListResultShow("timeout", null);
                }
                else
                {
                    VtT_SNS_AggreFBMgrGetListResultShow("timeout", null);
                }
                return;
            }

            if (!strResult.Equals(""))
            {
                if (strResult.Equals("success"))
                {
                    if (_gType == 1)
                    {
                        // The payload getter matches the event: the TW list for type 1, the FB
                        // list otherwise.
                        var WallPost = _snsMgr.GALRALIO_SNS_Mgr_TWGetList();
                        VtT_SNS_AggreTWMgrGetListResultShow("success", WallPost);
                    }
                    else
                    {
                        var WallPost = _snsMgr.GALRALIO_SNS_Mgr_FBGetList();
                        VtT_SNS_AggreFBMgrGetListResultShow("success", WallPost);
                    }

                }
                else
                {
                    if (strResult.Equals("Connection Error"))
                    {
                        if (_gType == 1)
                        {
                            VtT_SNS_AggreTWMgrGetListResultShow("connectfail", null);
                        }
                        else
                        {
                            VtT_SNS_AggreFBMgrGetListResultShow("connectfail", null);
                        }
                    }

                    else if (strResult.Equals("cancel"))
                    {
                        if (_gType == 1)
                        {
                            VtT_SNS_AggreTWMgrGetListResultShow("cancel", null);
                        }
                        else
                        {
                            VtT_SNS_AggreFBMgrGetListResultShow("cancel", null);
                        }
                    }
                    else
                    {
                        if (_gType == 1)
                        {
                            VtT_SNS_AggreTWMgrGetListResultShow("fail", null);
                        }
                        else
                        {
                            VtT_SNS_AggreFBMgrGetListResultShow("fail", null);
                        }
                    }

                }
            }
            else
            {
                _sTimer.Tick += SNSGetList_ResultTimer_Complete;
                _sTimer.Start();
                _boolResult = true;

            }
        }

        #endregion

        #endregion

        #region Posting

        /// <summary>
        /// userID and type are only forwarded to the manager; the outcome arrives through the
        /// comment-post event, not a posting-specific one.
        /// </summary>
        public string GALRALIO_VtT_SNS_Posting(string username, string password, string userID, int type, string feed, string sessionkey, string sessionid)
        {
            GALRALIO_VtT_SNS_Cancel();
            _snsMgr.GALRALIO_SNS_Mgr_Initial();

            // Need to check available time until waiting for reply.
            _boolResult = true;
            string strResult = _snsMgr.GALRALIO_SNS_Mgr_Post(username, password, userID, type, feed, sessionkey, sessionid);

            if (strResult.Equals("success"))
            {
                this.SNSPost_ResultTimer();
            }

            return strResult;

        }

        private void SNSPost_ResultTimer()
        {
            /* count reset */
            _nCount = 0;
            _sTimer.Tick += SNSPost_ResultTimer_Complete;
            _sTimer.Start();
        }

        #region DisptcherTimer_Complete

        private void SNSPost_ResultTimer_Complete(object sender, EventArgs e)
        {
            _sTimer.Stop();
            _sTimer.Tick -= SNSPost_ResultTimer_Complete;

            if (!_boolResult)
            {
                return;
            }
            _boolResult = false;

            string strResult = string.Empty;
            
            // Reads GALRALIO_SNS_Mgr_Post_Result, though the status words are then raised on the
            // comment-post event.
            strResult = _snsMgr.GALRALIO_SNS_Mgr_Post_Result();    

            _nCount++;
            if (_nCount == _nLimitTime)
            {
                // Posting shares the comment-post event for timeout and for every other outcome.
                VtT_SNS_AggreMgrPostCmtResultShow("timeout");
                return;
            }

            if (!strResult.Equals(""))
            {
                if (strResult.Equals("success"))
                {
                    VtT_SNS_AggreMgrPostCmtResultShow("success");
                }
                else
                {
                    if (strResult.Equals("Connection Error"))
                    {
                        VtT_SNS_AggreMgrPostCmtResultShow("connectfail");
                    }

                    else if (strResult.Equals("cancel"))
                    {
                        VtT_SNS_AggreMgrPostCmtResultShow("cancel");
                    }
                    else
                    {
                        VtT_SNS_AggreMgrPostCmtResultShow("fail");
                    }

                }
            }
            else
            {
                _sTimer.Tick += SNSPost_ResultTimer_Complete;
                _sTimer.Start();
                _boolResult = true;
            }
        }

        #endregion

        #endregion

        #region Log-In

        /// <summary>
        /// Login follows the same start-and-poll pattern; its handler alone recognizes a
        /// login-specific error string.
        /// </summary>
        public string GALRALIO_VtT_SNS_Login(string username, string password, int type)
        {
            GALRALIO_VtT_SNS_Cancel();
            _snsMgr.GALRALIO_SNS_Mgr_Initial();
            /* Need to check available time until waiting for reply. */
            _boolResult = true;
            string strResult = _snsMgr.GALRALIO_SNS_Mgr_Login(username, password, type);

            if (strResult.Equals("success"))
            {
                this.SNSLogin_ResultTimer();
            }

            return strResult;
        }

        private void SNSLogin_ResultTimer()
        {
            /* count reset */
            _nCount = 0;
            _sTimer.Tick += SNSLogin_ResultTimer_Complete;
            _sTimer.Start();
        }

        #region DisptcherTimer_Complete

        private void SNSLogin_ResultTimer_Complete(object sender, EventArgs e)
        {
            _sTimer.Stop();
            _sTimer.Tick -= SNSLogin_ResultTimer_Complete;

            if (!_boolResult)
            {
                return;
            }
            _boolResult = false;

            string strResult = string.Empty;

            // Login polls GALRALIO_SNS_Mgr_Profile_Result, and on "success" reads BasicInfo from
            // the parameterless GALRALIO_SNS_Mgr_Login.
            strResult = _snsMgr.GALRALIO_SNS_Mgr_Profile_Result();

            _nCount++;
            if (_nCount == _nLimitTime)
            {
                VtT_SNS_AggreMgrLoginResultShow("timeout", null);
                return;
            }

            if (!strResult.Equals(""))
            {
                if (strResult.Equals("success"))
                {
                    var BasicInfo = _snsMgr.GALRALIO_SNS_Mgr_Login();
                    VtT_SNS_AggreMgrLoginResultShow("success", BasicInfo);
                }
                else
                {
                    if (strResult.Equals("Connection Error"))
                    {
                        VtT_SNS_AggreMgrLoginResultShow("connectfail", null);
                    }

                    else if (strResult.Equals("LoginError"))
                    {
                        // Login is the only request with an extra outcome: "LoginError" becomes
                        // "loginfail".
                        VtT_SNS_AggreMgrLoginResultShow("loginfail", null);
                    }
                    else if (strResult.Equals("cancel"))
                    {
                        VtT_SNS_AggreMgrLoginResultShow("cancel", null);
                    }
                    else
                    {
                        // Unlike the other handlers, an unrecognized result is reported as a full
                        // sentence rather than the word "fail", so subscribers comparing against
                        // status words must handle it separately.
                        VtT_SNS_AggreMgrLoginResultShow("Login failed: invalid user or password", null);
                    }

                }
            }
            else
            {
                // Re-arms the login poll; the same tick count keeps running, so the limit covers
                // the whole wait since the start call.
                _sTimer.Tick += SNSLogin_ResultTimer_Complete;
                _sTimer.Start();
                _boolResult = true;
            }
        }

        #endregion

        #endregion
    }
}
