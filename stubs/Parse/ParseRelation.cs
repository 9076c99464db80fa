// Stand-in for the Parse SDK (Unity): ParseRelation<T>.
namespace Parse
{
    /// <summary>
    /// Only Add exists in this stub; the Parse SDK's ParseRelation also has Remove and Query.
    /// </summary>
    public sealed class ParseRelation<T> where T : ParseObject
    {
        private readonly ParseObject _parent;
        private readonly string _key;

        internal ParseRelation(ParseObject parent, string key)
        {
            _parent = parent;
            _key = key;
        }

        public void Add(T obj)
        {
            _parent.AddRelationOperation(_key, obj, true);
        }
    }
}
