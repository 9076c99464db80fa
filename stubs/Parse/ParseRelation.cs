// Stand-in for the Parse SDK (Unity): ParseRelation<T>.
namespace Parse
{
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

        public void Remove(T obj)
        {
            _parent.AddRelationOperation(_key, obj, false);
        }

        public ParseQuery<T> Query
        {
            get
            {
                string targetClassName = ParseStore.ClassNameOf(typeof(T));
                lock (ParseStore.Sync)
                {
                    var record = ParseStore.Find(_parent.ClassName, _parent.ObjectId);
                    object stored;
                    var relation = record != null && record.Fields.TryGetValue(_key, out stored) ? stored as ParseStoredRelation : null;
                    if (relation != null && relation.TargetClassName != null)
                        targetClassName = relation.TargetClassName;
                }
                return new ParseQuery<T>(targetClassName ?? _key).WhereRelatedTo(_parent, _key);
            }
        }
    }
}
