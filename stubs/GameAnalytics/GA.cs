// Stand-in for GameAnalytics (old GA Unity SDK): GA and GA.GA_API.
public class GA
{
    public static GA_API API = new GA_API();

    public class GA_API
    {
        public GA_Design Design = new GA_Design();
    }
}
