// Stand-in for the Parse SDK (Unity): ParseClient, plus the stand-in-only ResetStore and SetServerReachable for tests.
namespace Parse
{
    public static class ParseClient
    {
        public static void SetServerReachable(bool reachable)
        {
            ParseStore.Reachable = reachable;
        }

        public static void ResetStore()
        {
            ParseStore.Clear();
            ParseUser.ClearCurrentUser();
        }
    }
}
