/*
 * Holds loosely typed data as a string-keyed dictionary of objects and exposes it through the
 * generic and non-generic dictionary interfaces, JSON import and export, and typed query helpers.
 * Reads go through the virtual Query and writes through the virtual Set, which the interface
 * members and most helpers call, so a subclass that overrides them sees that traffic. The implicit
 * conversion, the Set* shortcuts and the two-argument QueryString touch the dictionary directly
 * instead. The typed Query methods return a zero value for a missing key and otherwise cast the
 * stored object exactly. RestoreProperties builds an instance from key=value text whose values are
 * parsed as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace Swift.Lib {
    // 动态数据--json模型
    public class Dbase: IDictionary<string, object>, IDictionary {
        
        /// <summary>
        /// This is the backing store. ImportJson and ImportDbase replace it outright instead of
        /// merging into it.
        /// </summary>
        private Dictionary<string, object> data;

        #region json

        /// <summary>
        /// Replaces all current entries with the parsed ones, so keys that are absent from the JSON
        /// are dropped.
        /// </summary>
        public void ImportJson(string json) {
            var db = RestoreJson(json);
            data = db.data;
        }

        public void ImportDbase(Dbase db) {
            // Shares the other instance's dictionary instead of copying it, so later writes
            // through either Dbase show up in both.
            data = db.data;
        }

        /// <summary>
        /// Merges entries through Set, overwriting keys that already exist and keeping the rest.
        /// Nested objects are shared, not cloned.
        /// </summary>
        public void CopyDbase(Dbase db) {
            foreach(var kv in db) {
                Set(kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// 数据节点导出为JSON格式文本
        /// </summary>
        public override string ToString() {
            return SaveJson(this);
        }

        /// <summary>
        /// 从JSON格式文本中加载数据
        /// </summary>
        public static Dbase RestoreJson(string json) {
            return JsonText.Deserialize<Dbase>(json);
        }

        /// <summary>
        /// 数据节点导出为JSON格式文本
        /// </summary>
        public static string SaveJson(Dbase db) {
            return JsonText.Serialize(db);
        }
        #endregion

        /// <summary>
        /// Hands out the live backing dictionary, so changes made through it skip any Set override.
        /// </summary>
        public static implicit operator Dictionary<string, object>(Dbase db) {
            return db.data;
        }

        #region interface

        bool IDictionary.IsFixedSize {
            get { return ((IDictionary)data).IsFixedSize; }
        }

        bool IDictionary.IsReadOnly {
            get { return ((IDictionary)data).IsReadOnly; }
        }

        ICollection IDictionary.Keys {
            get { return ((IDictionary)data).Keys; }
        }

        ICollection IDictionary.Values {
            get { return ((IDictionary)data).Values; }
        }

        /// <summary>
        /// Unlike the public string indexer, this one throws for a missing key. A key that is not a
        /// string throws InvalidCastException at the cast.
        /// </summary>
        object IDictionary.this[object key] {
            get {
                var _key = (string)key;

                if (!ContainsKey(_key))
					// 当用索引器去获取这个字典的一个键值对时如果这个键值对不存在那么就应该会抛出这个异常
                    throw new KeyNotFoundException();

                return Query(_key);
            }
            set {
                Set((string)key, value);
            }
        }

        void IDictionary.Add(object key, object value) {
            Add((string)key, value);
        }

        void IDictionary.Clear() {
            Clear();
        }

        bool IDictionary.Contains(object key) {
            return ContainsKey((string)key);
        }

        void IDictionary.Remove(object key) {
            Remove((string)key);
        }

        bool IDictionaryTryGetValue(string key, out object value) {
            return TryGetValue(key, out value);
        }

        int ICollection.Count {
            get {
                return ((ICollection)data).Count;
            }
        }
        bool ICollection.IsSynchronized {
            get {
                return ((ICollection)data).IsSynchronized;
            }
        }
        object ICollection.SyncRoot {
            get {
                return ((ICollection)data).SyncRoot;
            }
        }

        void ICollection.CopyTo(Array array, int index) {
            ((ICollection)data).CopyTo(array, index);
        }

        ICollection<string> IDictionary<string, object>.Keys {
            get {
                return ((IDictionary<string, object>)data).Keys;
            }
        }

        ICollection<object> IDictionary<string, object>.Values {
            get {
                return ((IDictionary<string, object>)data).Values;
            }
        }

        /// <summary>
        /// Casting to the interface reaches the explicit implementation, which returns the backing
        /// dictionary's own key collection.
        /// </summary>
        public ICollection<string> Keys {
            get { return ((IDictionary<string, object>)this).Keys; }
        }

        public ICollection<object> Values {
            get { return ((IDictionary<string, object>)this).Values; }
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with null; use ContainsKey to
        /// tell the two apart.
        /// </summary>
        public object this[string key] {
            get {
                if (!ContainsKey(key))
                    return null;

                return Query(key);
            }
            set {
                Set(key, value);
            }
        }

        void IDictionary<string, object>.Add(string key, object value) {
            Add(key, value);
        }

        bool IDictionary<string, object>.ContainsKey(string key) {
            return ContainsKey(key);
        }

        bool IDictionary<string, object>.Remove(string key) {
            return Remove(key);
        }

        bool IDictionary<string, object>.TryGetValue(string key, out object value) {
            return TryGetValue(key, out value);
        }

        public int Count {
            get {
                return ((ICollection<KeyValuePair<string, object>>)data).Count;
            }
        }

        bool ICollection<KeyValuePair<string, object>>.IsReadOnly {
            get {
                return ((ICollection<KeyValuePair<string, object>>)data).IsReadOnly;
            }
        }

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) {
            Add(item);
        }

        void ICollection<KeyValuePair<string, object>>.Clear() {
            Clear();
        }

        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) {
            return Contains(item);
        }

        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) {
            ((ICollection<KeyValuePair<string, object>>)data).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) {
            return Remove(item);
        }

        /// <summary>
        /// Enumerates the backing dictionary directly, so adding or removing entries during a
        /// foreach throws, as with any Dictionary.
        /// </summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() {
            return ((IEnumerable<KeyValuePair<string, object>>)data).GetEnumerator();
        }
        System.Collections.IDictionaryEnumerator IDictionary.GetEnumerator() {
            return ((IDictionary)data).GetEnumerator();
        }
        System.Collections.IEnumerator IEnumerable.GetEnumerator() {
            return ((IEnumerable)data).GetEnumerator();
        }

        #endregion

        #region basic

        public Dbase() {
            data = new Dictionary<string, object>();
        }

        /// <summary>
        /// A lone int argument such as new Dbase(8) binds to this constructor, not to the params
        /// constructor.
        /// </summary>
        public Dbase(int capacity) {
            data = new Dictionary<string, object>(capacity);
        }

        /// <summary>
        /// Copies entries one by one through Set, so the new instance does not share the source
        /// dictionary.
        /// </summary>
        public Dbase(Dictionary<string, object> hashset) : this(hashset.Count) {
            foreach(var pair in hashset) {
                Set(pair.Key, pair.Value);
            }
        }

        public Dbase(Dbase db) : this(db.Count)
        {
            foreach (var pair in db)
            {
                Set(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Takes alternating keys and values. A pair whose key is not a string is skipped whole,
        /// and an odd last element is ignored because the loop stops before it: ("a", 1, 5, 2, "b")
        /// stores only a = 1. The capacity is half the argument count.
        /// </summary>
        public Dbase(params object[] paras) : this(paras.Length / 2) {
            for(int i = 0; i < paras.Length-1; i += 2) {
                if (paras[i] as string != null) {
                    var key = paras[i] as string;
                    Set(key, paras[i + 1]);
                }
            }
        }

        /// <summary>
        /// Yields null for a missing key as well as for a stored null.
        /// </summary>
        public virtual object Query(string key) {
            object found = null;
            data.TryGetValue(key, out found);
            return found;
        }

        public virtual void Set(string key, object value) {
            data[key] = value;
        }
        
        /// <summary>
        /// Stores the Float's int_value member rather than the Float itself.
        /// </summary>
        public virtual void SetNum(string key, Float value) {
            data[key] = value.int_value;
        }

        public virtual void SetInt(string key, int value) {
            data[key] = value;
        }

        public virtual void SetString(string key, string value) {
            data[key] = value;
        }

        public void SetDbase(string key, Dbase value) {
            data[key] = value;
        }

        public void Add(KeyValuePair<string, object> item) {
            Add(item.Key, item.Value);
        }

        public void Add(string key, object value) {
            Set(key, value);
        }

        public void Clear() {
            data.Clear();
        }

        public bool Contains(KeyValuePair<string, object> item) {
            return ContainsKey(item.Key);
        }

        public bool ContainsKey(string key) {
            return data.ContainsKey(key);
        }

        public bool Remove(KeyValuePair<string, object> item) {
            return Remove(item.Key);
        }

        public bool Remove(string key) {
            return data.Remove(key);
        }

        /// <summary>
        /// The out value is filled from Query even when the key is absent, so it is null in that
        /// case. The return value comes from the backing dictionary.
        /// </summary>
        public bool TryGetValue(string key, out object value) {
            value = Query(key);
            if (ContainsKey(key)) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// A missing key gives 0, but a present value must be boxed as exactly this type: a stored
        /// int makes the short unboxing throw InvalidCastException. The same rule holds for the
        /// other single-value queries below.
        /// </summary>
        public short QueryShort(string idx) {
            object value = Query(idx);
            if (value == null) return 0;
            return (short)value;
        }

        public ushort QueryUshort(string idx) {
            object value = Query(idx);
            if (value == null) return 0;
            return (ushort)value;
        }

        public int QueryInt(string idx) {
            object value = Query(idx);
            if (value == null) return 0;
            return (int)value;
        }

        public uint QueryUint(string idx) {
            object value = Query(idx);
            if (value == null) return 0;
            return (uint)value;
        }

        public long QueryLong(string idx) {
            object value = Query(idx);
            if (value == null) return 0;
            return (long)value;
        }

        /// <summary>
        /// Accepts a boxed int, double or float. A double is narrowed to float, and any other type
        /// throws on the final cast.
        /// </summary>
        public float QueryFloat(string idx) {
            object value = Query(idx);
            if (value == null) return 0;
            if (value.GetType() == typeof(int)) return (int)value;
            if (value.GetType() == typeof(double)) return (float)(double)value;
            return (float)value;
        }
        /// <summary>
        /// An int becomes a Float through Float.New; any other value must already be a Float.
        /// </summary>
        public Float QueryFixedFloat(string key) {
            var value = Query(key);
            if (value == null) return Float.zero;
			if (value.GetType() == typeof(int)) return Float.New((int)value);
			return (Float)value;
        }
        /// <summary>
        /// A double is converted with Convert.ToDecimal; any other value must be a boxed decimal.
        /// </summary>
        public decimal QueryDecimal(string key) {
            var value = Query(key);
            if (value == null) return 0;
            if (value.GetType() == typeof(double)) return Convert.ToDecimal(value);
            return (decimal)value;
        }

        public double QueryDouble(string idx) {
            object value = Query(idx);
            if (value == null) return 0;
            return (double)value;
        }

        public char QueryChar(string idx) {
            object value = Query(idx);
            if (value == null) return '\0';
            return (char)value;
        }

        public bool QueryBoolean(string idx) {
            object value = Query(idx);
            if (value == null) return false;
            return (bool)value;
        }

        /// <summary>
        /// A missing key gives null, and a value that is not a string throws at the cast.
        /// </summary>
        public string QueryString(string idx) {
            return (string)Query(idx);
        }

        /// <summary>
        /// Reads the dictionary directly, bypassing Query. The default applies only when the key is
        /// absent, so a key stored with null returns null.
        /// </summary>
        public string QueryString(string idx, string defaultValue) {
            object found;
            if (data.TryGetValue(idx, out found)) {
                return (string)found;
            }

            return defaultValue;
        }

        /// <summary>
        /// A plain Dictionary value is wrapped in a new Dbase that copies its entries, so writes to
        /// the result do not reach the stored dictionary.
        /// </summary>
        public Dbase QueryDbase(string idx) {
            object value = Query(idx);
            if (value == null) return null;
            if (value is Dbase) return (Dbase)value;
            if (value as Dictionary<string, object> != null) {
                return new Dbase((Dictionary<string, object>)value);
            }
            return (Dbase)value;
        }

        /// <summary>
        /// A missing key gets a new empty Dbase stored under it, so writes to the result stick. A
        /// stored plain Dictionary is copied into a new Dbase that is not stored back.
        /// </summary>
        public Dbase QueryOrNewDbase(string idx) {
            object value = Query(idx);
            if (value == null)
            {
                value = new Dbase();
                Set(idx, value);
                return (Dbase)value;
            }
            if (value is Dbase) return (Dbase)value;
            if (value as Dictionary<string, object> != null) {
                return new Dbase((Dictionary<string, object>)value);
            }
            return (Dbase)value;
        }

        /// <summary>
        /// A stored T[] is returned as the same instance. Any other IList is copied element by
        /// element with unboxing casts, so a list of boxed longs read as int throws
        /// InvalidCastException. A value that is not an IList throws at the IList cast.
        /// </summary>
        public T[] QueryArray<T>(string key) {
            var value = Query(key);
            if (value == null) return null;
            if (value is T[]) return (T[])value;
            IList list = (IList)value;
            T[] arr = new T[list.Count];
            int i = 0;
            foreach(var e in list) {
                arr[i++] = (T)e;
            }
            return arr;
        }

        /// <summary>
        /// Follows the same rules as QueryArray: a stored List&lt;T&gt; is returned shared, and
        /// other lists are copied and cast per element.
        /// </summary>
        public List<T> QueryList<T>(string key) {
            var value = Query(key);
            if (value == null) return null;
            if (value is List<T>) return (List<T>)value;
            IList list = (IList)value;
            List<T> arr = new List<T>(list.Count);
            foreach (var e in list) {
                arr.Add((T)e);
            }
            return arr;
        }

        public int[] QueryIntArray(string idx) {
            return QueryArray<int>(idx);
        }

        public float[] QueryFloatArray(string idx) {
            return QueryArray<float>(idx);
        }

        public Float[] QueryFixedFloatArray(string idx) {
            return QueryArray<Float>(idx);
        }

        public double[] QueryDoubleArray(string idx) {
            return QueryArray<double>(idx);
        }

        public char[] QueryCharArray(string idx) {
            return QueryArray<char>(idx);
        }

        public bool[] QueryBooleanArray(string idx) {
            return QueryArray<bool>(idx);
        }

        public string[] QueryStringArray(string idx) {
            return QueryArray<string>(idx);
        }

        public Dbase[] QueryDbaseArray(string idx) {
            return QueryArray<Dbase>(idx);
        }

        public List<int> QueryIntList(string idx) {
            return QueryList<int>(idx);
        }

        public List<float> QueryFloatList(string idx) {
            return QueryList<float>(idx);
        }

        public List<double> QueryDoubleList(string idx) {
            return QueryList<double>(idx);
        }

        public List<char> QueryCharList(string idx) {
            return QueryList<char>(idx);
        }

        public List<bool> QueryBooleanList(string idx) {
            return QueryList<bool>(idx);
        }

        public List<string> QueryStringList(string idx) {
            return QueryList<string>(idx);
        }

        public List<Dbase> QueryDbaseList(string idx) {
            return QueryList<Dbase>(idx);
        }

        /// <summary>
        /// A missing key gives default(T). A boxed int is unboxed straight to T, which the runtime
        /// allows when T is an enum backed by int. A string is parsed by member name with
        /// Enum.Parse, and any other type throws at the string cast.
        /// </summary>
        public T QueryEnum<T>(string idx) {
            var v = Query(idx);
            if (v == null) {
                return default(T);
            }

            if (v is int)
                return (T)v;

            if (v is T)
                return (T)v;

            return (T)Enum.Parse(typeof(T), (string)v);
        }
        #endregion

        #region 从Properties类复制来的代码
        private static string LoadConvert(char[] inChars, int off, int len, char[] convtBuf) {
            if (convtBuf.Length < len) {
                // Doubling can overflow to a negative number, which is then clamped to
                // Int32.MaxValue. The larger buffer replaces only this call's parameter, so the
                // caller keeps its original buffer.
                int newLen = len * 2;
                if (newLen < 0) {
                    newLen = Int32.MaxValue;
                }
                convtBuf = new char[newLen];
            }
            char aChar;
            char[] outBuf = convtBuf;
            int outLen = 0;
            int end = off + len;

            while (off < end) {
                aChar = (char)inChars[off++];
                if (aChar == '\\') {
                    aChar = (char)inChars[off++];
                    if (aChar == 'u') {
                        // Read the xxxx
                        int value = 0;
                        for (int i = 0; i < 4; i++) {
                            aChar = (char)inChars[off++];
                            switch (aChar) {
                                case '0':
                                case '1':
                                case '2':
                                case '3':
                                case '4':
                                case '5':
                                case '6':
                                case '7':
                                case '8':
                                case '9':
                                    // Each hex digit shifts the total left by 4 bits: the digits
                                    // 0, 0, 4, 1 give 0x41, which is 65.
                                    value = (value << 4) + aChar - '0';
                                    break;
                                case 'a':
                                case 'b':
                                case 'c':
                                case 'd':
                                case 'e':
                                case 'f':
                                    value = (value << 4) + 10 + aChar - 'a';
                                    break;
                                case 'A':
                                case 'B':
                                case 'C':
                                case 'D':
                                case 'E':
                                case 'F':
                                    value = (value << 4) + 10 + aChar - 'A';
                                    break;
                                default:
							        // Any character that is not a hex digit among the four aborts
							        // parsing.
							        throw new Exception(
									   "Malformed \\uxxxx encoding.");
                            }
                        }
                        outBuf[outLen++] = (char)value;
                    }
                    else {
                        if (aChar == 't') aChar = '\t';
                        else if (aChar == 'r') aChar = '\r';
                        else if (aChar == 'n') aChar = '\n';
                        else if (aChar == 'f') aChar = '\f';
                        outBuf[outLen++] = aChar;
                    }
                }
                else {
                    outBuf[outLen++] = aChar;
                }
            }
            return new String(outBuf, 0, outLen);
        }

        /// <summary>
        /// Parses properties-style text into a new Dbase, one trimmed line at a time, and reuses
        /// one conversion buffer for every line.
        /// </summary>
        public static Dbase RestoreProperties(string text) {
            Dbase prop = new Dbase();

            using (TextReader reader = new StringReader(text)) {

			    char[] convtBuf = new char[1024];
			    int limit;
			    int keyLen;
			    int valueStart;
			    char c;
			    bool hasSep;
			    bool precedingBackslash;

			    string line;
                while ((line = reader.ReadLine()) != null) {
                    line = line.Trim();
                    if (line.Length == 0 || line[0] == '#')
                        continue;

				    limit = line.Length;
				    keyLen = 0;
				    valueStart = limit;
				    hasSep = false;

				    precedingBackslash = false;
				    // The key ends at the first unescaped =, : or whitespace. The flag flips on
				    // each backslash, so \\ counts as a literal backslash and does not escape the
				    // next character.
				    while (keyLen < limit) {
					    c = line[keyLen];
					    //need check if escaped.
					    if ((c == '=' || c == ':') && !precedingBackslash) {
						    valueStart = keyLen + 1;
						    hasSep = true;
						    break;
					    } else if ((c == ' ' || c == '\t' || c == '\f') && !precedingBackslash) {
						    valueStart = keyLen + 1;
						    break;
					    }
					    if (c== '\\') {
						    precedingBackslash = !precedingBackslash;
					    } else{
						    precedingBackslash = false;
					    }
					    keyLen++;
				    }
				    // Skips whitespace after the key, plus at most one separator if none was seen
				    // yet. For name = 5 the key stops at the space (index 4), the = at index 5
				    // sets hasSep, the space at 6 is skipped, and the value starts at 7, giving 5.
				    while (valueStart < limit) {
					    c = line[valueStart];
					    if (c!= ' ' && c!='\t' && c != '\f') {
						    if (!hasSep && (c == '=' || c == ':')) {
							    hasSep = true;
						    } else {
							    break;
						    }
					    }
					    valueStart++;
				    }
				    string key = LoadConvert(line.ToCharArray(), 0, keyLen, convtBuf);
				    string value = LoadConvert(line.ToCharArray(), valueStart, limit - valueStart, convtBuf);
				    // The value text goes to JsonText.Deserialize instead of being kept raw. A
				    // repeated key overwrites the earlier one, because Add goes through Set.
				    prop.Add(key, JsonText.Deserialize(value));
                }
				return prop;
            }
        }
        #endregion
    }
}
