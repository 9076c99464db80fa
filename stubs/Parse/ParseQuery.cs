// Stand-in for the Parse SDK (Unity): ParseQuery<T> (where, order, skip, limit, find, first, count, get) over the in-process store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        private const int DEFAULT_LIMIT = 100;
        private const int MAXIMUM_LIMIT = 1000;

        private readonly string _className;
        private readonly List<Func<ParseStoredObject, bool>> _conditions;
        private readonly List<KeyValuePair<string, bool>> _orderings;
        private readonly int _skip;
        private readonly int _limit;

        public ParseQuery() : this(ParseStore.ClassNameOf(typeof(T)))
        {
        }

        public ParseQuery(string className)
        {
            if (string.IsNullOrEmpty(className))
                throw new ArgumentNullException("className", "Must specify a ParseObject class name when creating a ParseQuery.");
            _className = className;
            _conditions = new List<Func<ParseStoredObject, bool>>();
            _orderings = new List<KeyValuePair<string, bool>>();
            _limit = -1;
        }

        private ParseQuery(ParseQuery<T> source, Func<ParseStoredObject, bool> condition, List<KeyValuePair<string, bool>> orderings, int skip, int limit)
        {
            _className = source._className;
            _conditions = new List<Func<ParseStoredObject, bool>>(source._conditions);
            if (condition != null)
                _conditions.Add(condition);
            _orderings = orderings ?? new List<KeyValuePair<string, bool>>(source._orderings);
            _skip = skip;
            _limit = limit;
        }

        public string ClassName
        {
            get { return _className; }
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            return Where(key, stored => ParseStore.ValuesEqual(stored, value));
        }

        public ParseQuery<T> WhereNotEqualTo(string key, object value)
        {
            return Where(key, stored => !ParseStore.ValuesEqual(stored, value));
        }

        public ParseQuery<T> WhereGreaterThan(string key, object value)
        {
            return Where(key, stored => stored != null && ParseStore.Compare(stored, value) > 0);
        }

        public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value)
        {
            return Where(key, stored => stored != null && ParseStore.Compare(stored, value) >= 0);
        }

        public ParseQuery<T> WhereLessThan(string key, object value)
        {
            return Where(key, stored => stored != null && ParseStore.Compare(stored, value) < 0);
        }

        public ParseQuery<T> WhereLessThanOrEqualTo(string key, object value)
        {
            return Where(key, stored => stored != null && ParseStore.Compare(stored, value) <= 0);
        }

        public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
        {
            var list = values.Cast<object>().ToList();
            return Where(key, stored => list.Any(value => ParseStore.ValuesEqual(stored, value)));
        }

        public ParseQuery<T> WhereNotContainedIn<TIn>(string key, IEnumerable<TIn> values)
        {
            var list = values.Cast<object>().ToList();
            return Where(key, stored => !list.Any(value => ParseStore.ValuesEqual(stored, value)));
        }

        public ParseQuery<T> WhereExists(string key)
        {
            return new ParseQuery<T>(this, record => Has(record, key), null, _skip, _limit);
        }

        public ParseQuery<T> WhereDoesNotExist(string key)
        {
            return new ParseQuery<T>(this, record => !Has(record, key), null, _skip, _limit);
        }

        public ParseQuery<T> WhereStartsWith(string key, string prefix)
        {
            return Where(key, stored => stored is string && ((string)stored).StartsWith(prefix, StringComparison.Ordinal));
        }

        public ParseQuery<T> WhereMatches(string key, string pattern)
        {
            return Where(key, stored => stored is string && Regex.IsMatch((string)stored, pattern));
        }

        public ParseQuery<T> OrderBy(string key)
        {
            return new ParseQuery<T>(this, null, new List<KeyValuePair<string, bool>> { new KeyValuePair<string, bool>(key, false) }, _skip, _limit);
        }

        public ParseQuery<T> OrderByDescending(string key)
        {
            return new ParseQuery<T>(this, null, new List<KeyValuePair<string, bool>> { new KeyValuePair<string, bool>(key, true) }, _skip, _limit);
        }

        public ParseQuery<T> ThenBy(string key)
        {
            var orderings = new List<KeyValuePair<string, bool>>(_orderings);
            orderings.Add(new KeyValuePair<string, bool>(key, false));
            return new ParseQuery<T>(this, null, orderings, _skip, _limit);
        }

        public ParseQuery<T> ThenByDescending(string key)
        {
            var orderings = new List<KeyValuePair<string, bool>>(_orderings);
            orderings.Add(new KeyValuePair<string, bool>(key, true));
            return new ParseQuery<T>(this, null, orderings, _skip, _limit);
        }

        public ParseQuery<T> Skip(int count)
        {
            return new ParseQuery<T>(this, null, null, count, _limit);
        }

        public ParseQuery<T> Limit(int count)
        {
            return new ParseQuery<T>(this, null, null, _skip, count);
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            try
            {
                lock (ParseStore.Sync)
                {
                    int limit = _limit < 0 ? DEFAULT_LIMIT : Math.Min(_limit, MAXIMUM_LIMIT);
                    var results = Matching().Skip(_skip).Take(limit).Select(Materialize).ToList();
                    return Task.FromResult<IEnumerable<T>>(results);
                }
            }
            catch (Exception e)
            {
                return Task.FromException<IEnumerable<T>>(e);
            }
        }

        public Task<T> FirstOrDefaultAsync()
        {
            try
            {
                lock (ParseStore.Sync)
                {
                    var record = Matching().Skip(_skip).FirstOrDefault();
                    return Task.FromResult(record == null ? null : Materialize(record));
                }
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        public Task<T> FirstAsync()
        {
            var task = FirstOrDefaultAsync();
            if (!task.IsFaulted && task.Result == null)
                return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "No results matched the query."));
            return task;
        }

        public Task<int> CountAsync()
        {
            try
            {
                lock (ParseStore.Sync)
                    return Task.FromResult(Matching().Count());
            }
            catch (Exception e)
            {
                return Task.FromException<int>(e);
            }
        }

        public Task<T> GetAsync(string objectId)
        {
            return new ParseQuery<T>(this, record => record.ObjectId == objectId, null, 0, -1).FirstAsync();
        }

        internal ParseQuery<T> WhereRelatedTo(ParseObject parent, string key)
        {
            string parentClassName = parent.ClassName;
            string parentId = parent.ObjectId;
            return new ParseQuery<T>(this, record =>
            {
                var parentRecord = ParseStore.Find(parentClassName, parentId);
                object stored;
                var relation = parentRecord != null && parentRecord.Fields.TryGetValue(key, out stored) ? stored as ParseStoredRelation : null;
                return relation != null && relation.ObjectIds.Contains(record.ObjectId);
            }, null, _skip, _limit);
        }

        private ParseQuery<T> Where(string key, Func<object, bool> test)
        {
            return new ParseQuery<T>(this, record => test(ValueOf(record, key)), null, _skip, _limit);
        }

        private IEnumerable<ParseStoredObject> Matching()
        {
            IEnumerable<ParseStoredObject> records = ParseStore.All(_className).Where(ParseStore.CanRead);
            foreach (var condition in _conditions)
            {
                var test = condition;
                records = records.Where(test);
            }

            IOrderedEnumerable<ParseStoredObject> ordered = null;
            foreach (var ordering in _orderings)
            {
                var key = ordering.Key;
                var comparer = Comparer<object>.Create(ParseStore.Compare);
                if (ordered == null)
                    ordered = ordering.Value ? records.OrderByDescending(r => ValueOf(r, key), comparer) : records.OrderBy(r => ValueOf(r, key), comparer);
                else
                    ordered = ordering.Value ? ordered.ThenByDescending(r => ValueOf(r, key), comparer) : ordered.ThenBy(r => ValueOf(r, key), comparer);
            }

            return (ordered ?? records).ToList();
        }

        private T Materialize(ParseStoredObject record)
        {
            var parseObject = ParseStore.Instantiate(_className, typeof(T));
            parseObject.LoadFrom(record);
            return (T)parseObject;
        }

        private static bool Has(ParseStoredObject record, string key)
        {
            return key == "objectId" || key == "createdAt" || key == "updatedAt" || record.Fields.ContainsKey(key) && record.Fields[key] != null;
        }

        private static object ValueOf(ParseStoredObject record, string key)
        {
            switch (key)
            {
                case "objectId":
                    return record.ObjectId;
                case "createdAt":
                    return record.CreatedAt;
                case "updatedAt":
                    return record.UpdatedAt;
            }

            object value;
            return record.Fields.TryGetValue(key, out value) ? value : null;
        }
    }
}
