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

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            return Where(key, stored => ParseStore.ValuesEqual(stored, value));
        }

        public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value)
        {
            return Where(key, stored => stored != null && ParseStore.Compare(stored, value) >= 0);
        }

        public ParseQuery<T> WhereLessThan(string key, object value)
        {
            return Where(key, stored => stored != null && ParseStore.Compare(stored, value) < 0);
        }

        public ParseQuery<T> OrderByDescending(string key)
        {
            return new ParseQuery<T>(this, null, new List<KeyValuePair<string, bool>> { new KeyValuePair<string, bool>(key, true) }, _skip, _limit);
        }

        public ParseQuery<T> Skip(int count)
        {
            return new ParseQuery<T>(this, null, null, count, _limit);
        }

        public ParseQuery<T> Limit(int count)
        {
            return new ParseQuery<T>(this, null, null, _skip, count);
        }

        /// <summary>
        /// Runs at once under the store lock and hands back a task that is already complete or
        /// faulted, unlike the Parse SDK, which sends the query to the server and completes the
        /// task later.
        /// </summary>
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
