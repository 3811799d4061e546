// Stand-in hook, no phone API: where the social network stand-in (stubs/SocialNet) keeps its accounts and
// posts, a plain text file outside the app's isolated storage. The phone sets it (its --social option).
namespace StandIn
{
    public static class SocialFile
    {
        public static string Path;
    }
}
