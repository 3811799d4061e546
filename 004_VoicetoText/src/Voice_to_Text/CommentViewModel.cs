/*
 * Turns raw string arrays for a Facebook post and a tweet into bindable rows, held in two
 * observable collections. Each load method clears its own collection, sets its loaded flag, adds
 * one header row built from fixed array indexes, and then appends one row for each comment or
 * link. The two collections, and the two flags, are filled independently of each other.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace Voice_to_Text
{
    public class CommentViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Both collections are created once here and are only cleared afterwards, so views bound
        /// to them keep the same instances across reloads.
        /// </summary>
        public CommentViewModel()
        {
            FacebookComment_Items = new ObservableCollection<ItemFBCommentViewModel>();
            TwitterComment_Items = new ObservableCollection<ItemTWCommentViewModel>();
        }

        /// <summary>
        /// FacebookComment 컬렉션을 읽어옵니다.
        /// </summary>
        public ObservableCollection<ItemFBCommentViewModel> FacebookComment_Items
        {
            get;
            private set;
        }

        /// <summary>
        /// TwitterComment 컬렉션을 읽어옵니다.
        /// </summary>
        public ObservableCollection<ItemTWCommentViewModel> TwitterComment_Items
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Facebook 댓글 데이터가 로드 되었는지 확인하는 값
        /// </summary>
        public bool IsFacebookCommentDataLoaded
        {
            get;
            private set;
        }

        /// <summary>
        /// 페이스북 댓글 데이터를 만듭니다.
        /// </summary>
        public void FBComment_LoadData(String[] userData, String[][] strcmt)
        {
            // With a null userData the method returns before clearing, so rows and the loaded flag
            // from an earlier load stay as they were.
            if (userData == null)
            {
                return;
            }
            FacebookComment_Items.Clear();

            IsFacebookCommentDataLoaded = true;
            // Indexes 7, 8 and 9 are checked in order, and the first null one decides how many
            // optional fields the header row gets. For example, if indexes 7 and 8 are set and 9
            // is null, the row gets Five and Six but not Seven. If index 7 is null, indexes 8 and
            // 9 are never read, so they are ignored even when set.
            if (userData[7] == null)
            {
                FacebookComment_Items.Add(new ItemFBCommentViewModel()
                {
                    FacebookCommentTwo = userData[1],
                    FacebookCommentThree = "../Images/VTT_panorama_icon_favorite.png",
                    FacebookCommentFour = userData[4]
                });
            }
            else if (userData[8] == null)
            {
                FacebookComment_Items.Add(new ItemFBCommentViewModel()
                {
                    FacebookCommentTwo = userData[1],
                    FacebookCommentThree = "../Images/VTT_panorama_icon_favorite.png",
                    FacebookCommentFour = userData[4],
                    FacebookCommentFive = userData[7]
                });
            }
            else if (userData[9] == null)
            {
                FacebookComment_Items.Add(new ItemFBCommentViewModel()
                {
                    FacebookCommentTwo = userData[1],
                    FacebookCommentThree = "../Images/VTT_panorama_icon_favorite.png",
                    FacebookCommentFour = userData[4],
                    FacebookCommentFive = userData[7],
                    FacebookCommentSix = userData[8]
                });
            }
            else if (userData[9] != null)
            {
                FacebookComment_Items.Add(new ItemFBCommentViewModel()
                {
                    FacebookCommentTwo = userData[1],
                    FacebookCommentThree = "../Images/VTT_panorama_icon_favorite.png",
                    FacebookCommentFour = userData[4],
                    FacebookCommentFive = userData[7],
                    FacebookCommentSix = userData[8],
                    FacebookCommentSeven = userData[9]
                });
            }

            //FB Comment 불러옴
            if (strcmt == null)
            {
                return;
            }
            else
            {
                // The comment table is read by column. strcmt[0] only sets the count, strcmt[1][i]
                // is the author and strcmt[2][i] is the message, so rows 1 and 2 must be at least
                // as long as row 0. Comment rows get no icon, unlike the header row.
                for (int i = 0; i < strcmt[0].Length; i++)
                {
                    FacebookComment_Items.Add(new ItemFBCommentViewModel()
                    {
                        FacebookCommentTwo = strcmt[1][i],//From Name(Comment)
                        FacebookCommentFour = strcmt[2][i]// Messages
                    });
                }
            }
        }

        /// <summary>
        /// Twitter Comment 로드되었는지 확인하는 값
        /// </summary>
        public bool IsTwitterCommentDataLoaded
        {
            get;
            private set;
        }

        /// <summary>
        ///  트위터 댓글 데이터를 로드합니다.
        /// </summary>
        public void TWComment_LoadData(String[] userData, String[] url)
        {
            // A null userData leaves the earlier Twitter rows and the flag unchanged, as in the
            // Facebook loader.
            if (userData == null)
            {
                return;
            }
            //Twitter Comment 데이터가 있을때
            TwitterComment_Items.Clear();

            IsTwitterCommentDataLoaded = true;
            // userData is the tweet page's CmtID, Picture, NickName, RealName, Cmt, Time (Unix seconds).
            string time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Convert.ToDouble(userData[5])).ToLocalTime().ToString("g");
            //링크가 없을경우
            if (url == null)
            {
                TwitterComment_Items.Add(new ItemTWCommentViewModel()
                {
                    TwitterCommentSix = userData[3], //user_name(first)
                    TwitterCommentOne = userData[2], //user_id
                    TwitterCommentTwo = time,//date
                    TwitterCommentThree = userData[4]//text(second)
                });
            }
            else//링크가 있을 경우
            {
                // The "Links" label marks the header whenever url is non-null, even if the array
                // is empty.
                TwitterComment_Items.Add(new ItemTWCommentViewModel()
                {
                    TwitterCommentSix = userData[3], //user_name(first)
                    TwitterCommentOne = userData[2], //user_id
                    TwitterCommentTwo = time,//date
                    TwitterCommentThree = userData[4],//text(second)
                    TwitterCommentFour = "Links"
                });
            }


            if (url == null)
            {
                return;
            }
            else
            {
                // Each link gets its own row with only the Five field set, so links follow the
                // header in array order.
                for (int j = 0; j < url.Length; j++)
                {
                    TwitterComment_Items.Add(new ItemTWCommentViewModel()
                    {
                        TwitterCommentFive = url[j]
                    });
                }
            }
        }

        /// <summary>
        /// 속성이 변경될 때 발생 합니다.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 속성변경된 지점에 대해서 알려줍니다.
        /// </summary>
        /// <param name="propertyName">변경된 속성의 이름</param>
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate first means the null check and the call use the same handler
            // list, even if a subscriber is removed between them.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
