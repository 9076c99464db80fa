// Stand-in for the Parse backend: the in-process store that keeps saved objects by class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Parse
{
    internal sealed class ParseStoredObject
    {
        public string ObjectId;
        public DateTime CreatedAt;
        public DateTime UpdatedAt;
        public long Sequence;
        public ParseACL ACL;
        public string Password;
        public readonly Dictionary<string, object> Fields = new Dictionary<string, object>();
    }

    internal sealed class ParseStoredPointer
    {
        public string ClassName;
        public string ObjectId;
    }

    internal sealed class ParseStoredRelation
    {
        public string TargetClassName;
        public readonly List<string> ObjectIds = new List<string>();
    }

    internal static class ParseStore
    {
        public static readonly object Sync = new object();

        private const string ID_CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        private static readonly Dictionary<string, Dictionary<string, ParseStoredObject>> _classes = new Dictionary<string, Dictionary<string, ParseStoredObject>>();
        private static readonly Dictionary<string, Type> _subclasses = new Dictionary<string, Type>();
        /// <summary>
        /// Seeded with 1 and reseeded by Clear, so the same series of Create calls gives the same
        /// object ids each time, unlike the Parse server, whose ids are random.
        /// </summary>
        private static Random _random = new Random(1);
        private static long _sequence;

        public static bool Reachable = true;

        public static void Clear()
        {
            lock (Sync)
            {
                Reachable = true;
                _classes.Clear();
                _random = new Random(1);
                _sequence = 0;
            }
        }

        public static IEnumerable<ParseStoredObject> All(string className)
        {
            Reach();
            Dictionary<string, ParseStoredObject> objects;
            if (!_classes.TryGetValue(className, out objects))
                return Enumerable.Empty<ParseStoredObject>();
            return objects.Values.OrderBy(o => o.Sequence).ToList();
        }

        public static ParseStoredObject Find(string className, string objectId)
        {
            Dictionary<string, ParseStoredObject> objects;
            ParseStoredObject record;
            if (objectId == null || !_classes.TryGetValue(className, out objects) || !objects.TryGetValue(objectId, out record))
                return null;
            return record;
        }

        public static ParseStoredObject Create(string className)
        {
            Reach();
            Dictionary<string, ParseStoredObject> objects;
            if (!_classes.TryGetValue(className, out objects))
            {
                objects = new Dictionary<string, ParseStoredObject>();
                _classes[className] = objects;
            }

            string objectId;
            do
            {
                var chars = new char[10];
                for (int i = 0; i < chars.Length; i++)
                    chars[i] = ID_CHARACTERS[_random.Next(ID_CHARACTERS.Length)];
                objectId = new string(chars);
            } while (objects.ContainsKey(objectId));

            var now = DateTime.UtcNow;
            var record = new ParseStoredObject { ObjectId = objectId, CreatedAt = now, UpdatedAt = now, Sequence = ++_sequence };
            objects[objectId] = record;
            return record;
        }

        /// <summary>
        /// Only All and Create call this, so while Reachable is false those fail with
        /// ConnectionFailed, as the Parse SDK does when the server cannot be reached, while Find
        /// and the ACL checks still work.
        /// </summary>
        public static void Reach()
        {
            if (!Reachable)
                throw new ParseException(ParseException.ErrorCode.ConnectionFailed, "The Parse server cannot be reached.");
        }

        public static bool CanRead(ParseStoredObject record)
        {
            if (record.ACL == null || record.ACL.PublicReadAccess)
                return true;
            var user = ParseUser.CurrentUser;
            return user != null && record.ACL.GetReadAccess(user.ObjectId);
        }

        public static bool CanWrite(ParseStoredObject record)
        {
            if (record.ACL == null || record.ACL.PublicWriteAccess)
                return true;
            var user = ParseUser.CurrentUser;
            return user != null && record.ACL.GetWriteAccess(user.ObjectId);
        }

        public static string ClassNameOf(Type type)
        {
            var attribute = (ParseClassNameAttribute)Attribute.GetCustomAttribute(type, typeof(ParseClassNameAttribute), true);
            return attribute == null ? null : attribute.ClassName;
        }

        public static void RegisterSubclass(Type type)
        {
            string className = ClassNameOf(type);
            if (className == null)
                throw new ArgumentException("No ParseClassName attribute specified on the given subclass.");
            lock (Sync)
            {
                _subclasses[className] = type;
            }
        }

        public static Type SubclassFor(string className)
        {
            Type type;
            if (_subclasses.TryGetValue(className, out type))
                return type;

            var candidates = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (var candidate in types)
                {
                    if (candidate.IsAbstract || !typeof(ParseObject).IsAssignableFrom(candidate) || candidate == typeof(ParseUser))
                        continue;
                    if (ClassNameOf(candidate) == className)
                        candidates.Add(candidate);
                }
            }

            if (candidates.Count == 1)
                type = candidates[0];
            else if (className == "_User")
                type = typeof(ParseUser);
            else
                type = typeof(ParseObject);

            _subclasses[className] = type;
            return type;
        }

        public static ParseObject Instantiate(string className, Type requested)
        {
            Type type;
            lock (Sync)
            {
                type = SubclassFor(className);
            }

            if (!requested.IsAssignableFrom(type) && !requested.IsAbstract && ClassNameOf(requested) == className)
                type = requested;

            if (type == typeof(ParseObject))
                return new ParseObject(className);

            return (ParseObject)Activator.CreateInstance(type, true);
        }

        public static object ToStored(object value)
        {
            if (value == null || value is string)
                return value;

            var parseObject = value as ParseObject;
            if (parseObject != null)
            {
                if (parseObject.ObjectId == null)
                    parseObject.SaveCore();
                return new ParseStoredPointer { ClassName = parseObject.ClassName, ObjectId = parseObject.ObjectId };
            }

            var acl = value as ParseACL;
            if (acl != null)
                return acl.Clone();

            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                var copy = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in dictionary)
                    copy[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToStored(entry.Value);
                return copy;
            }

            var list = value as IEnumerable;
            if (list != null)
            {
                var copy = new List<object>();
                foreach (var item in list)
                    copy.Add(ToStored(item));
                return copy;
            }

            return value;
        }

        public static object FromStored(object value)
        {
            if (value == null || value is string)
                return value;

            var pointer = value as ParseStoredPointer;
            if (pointer != null)
            {
                var parseObject = Instantiate(pointer.ClassName, typeof(ParseObject));
                parseObject.ObjectId = pointer.ObjectId;
                // When the target exists and is readable, its fields are loaded at once, unlike
                // the Parse server, which returns a bare pointer holding only the object id unless
                // the query includes that key.
                var record = Find(pointer.ClassName, pointer.ObjectId);
                if (record != null && CanRead(record))
                    parseObject.LoadFrom(record);
                return parseObject;
            }

            var acl = value as ParseACL;
            if (acl != null)
                return acl.Clone();

            var dictionary = value as Dictionary<string, object>;
            if (dictionary != null)
                return dictionary.ToDictionary(pair => pair.Key, pair => FromStored(pair.Value));

            var list = value as List<object>;
            if (list != null)
                return list.Select(FromStored).ToList();

            return value;
        }

        public static bool ValuesEqual(object stored, object value)
        {
            var list = stored as List<object>;
            if (list != null)
            {
                if (value is IEnumerable && !(value is string) && !(value is IDictionary))
                {
                    var values = ((IEnumerable)value).Cast<object>().ToList();
                    return list.Count == values.Count && list.Zip(values, ValuesEqual).All(equal => equal);
                }
                return list.Any(item => ValuesEqual(item, value));
            }

            if (stored == null || value == null)
                return stored == null && value == null;

            var parseObject = value as ParseObject;
            if (parseObject != null)
            {
                var pointer = stored as ParseStoredPointer;
                return pointer != null && pointer.ClassName == parseObject.ClassName && pointer.ObjectId == parseObject.ObjectId;
            }

            if ((IsNumber(stored) || stored.GetType().IsEnum) && (IsNumber(value) || value.GetType().IsEnum))
                return Convert.ToDecimal(stored, CultureInfo.InvariantCulture) == Convert.ToDecimal(value, CultureInfo.InvariantCulture);

            return stored.Equals(value);
        }

        public static int Compare(object a, object b)
        {
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            if (IsNumber(a) && IsNumber(b))
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
            if (a is string && b is string)
                return string.CompareOrdinal((string)a, (string)b);
            if (a is DateTime && b is DateTime)
                return ((DateTime)a).CompareTo((DateTime)b);
            if (a.GetType() == b.GetType() && a is IComparable)
                return ((IComparable)a).CompareTo(b);
            throw new ParseException(ParseException.ErrorCode.InvalidQuery, "Cannot compare values of different types.");
        }

        public static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is byte || value is sbyte || value is uint
                || value is ulong || value is ushort || value is float || value is double || value is decimal;
        }

        public static object ConvertTo(object value, Type target)
        {
            if (value == null)
                return target.IsValueType ? Activator.CreateInstance(target) : null;
            if (target.IsInstanceOfType(value))
                return value;

            var underlying = Nullable.GetUnderlyingType(target);
            if (underlying != null)
                return ConvertTo(value, underlying);

            if (target.IsEnum)
            {
                if (value is string)
                    return Enum.Parse(target, (string)value);
                return Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }

            if (value is IConvertible && (target.IsPrimitive || target == typeof(decimal) || target == typeof(string) || target == typeof(DateTime)))
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);

            var elementType = ElementTypeOf(target);
            if (elementType != null && value is IEnumerable && !(value is string) && !(value is IDictionary))
            {
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (var item in (IEnumerable)value)
                    items.Add(ConvertTo(item, elementType));
                if (target.IsArray)
                {
                    var array = Array.CreateInstance(elementType, items.Count);
                    items.CopyTo(array, 0);
                    return array;
                }
                if (target.IsInstanceOfType(items))
                    return items;
            }

            var valueType = DictionaryValueTypeOf(target);
            if (valueType != null && value is IDictionary)
            {
                var items = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), valueType));
                foreach (DictionaryEntry entry in (IDictionary)value)
                    items[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ConvertTo(entry.Value, valueType);
                if (target.IsInstanceOfType(items))
                    return items;
            }

            throw new InvalidCastException(string.Format("Cannot convert {0} to {1}.", value.GetType().Name, target.Name));
        }

        private static Type ElementTypeOf(Type target)
        {
            if (target.IsArray)
                return target.GetElementType();
            if (target.IsGenericType)
            {
                var definition = target.GetGenericTypeDefinition();
                if (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(IEnumerable<>)
                    || definition == typeof(ICollection<>) || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>))
                    return target.GetGenericArguments()[0];
            }
            return null;
        }

        private static Type DictionaryValueTypeOf(Type target)
        {
            if (target.IsGenericType)
            {
                var definition = target.GetGenericTypeDefinition();
                var arguments = target.GetGenericArguments();
                if ((definition == typeof(Dictionary<,>) || definition == typeof(IDictionary<,>) || definition == typeof(IReadOnlyDictionary<,>))
                    && arguments[0] == typeof(string))
                    return arguments[1];
            }
            return null;
        }
    }
}
