// Stand-in for the Parse SDK (Unity): ParseExtensions (FetchAsync, FetchIfNeededAsync).
using System;
using System.Threading.Tasks;

namespace Parse
{
    public static class ParseExtensions
    {
        public static Task<T> FetchAsync<T>(this T obj) where T : ParseObject
        {
            try
            {
                lock (ParseStore.Sync)
                    obj.FetchCore();
                return Task.FromResult(obj);
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        public static Task<T> FetchIfNeededAsync<T>(this T obj) where T : ParseObject
        {
            if (obj.CreatedAt.HasValue)
                return Task.FromResult(obj);
            return obj.FetchAsync();
        }
    }
}
