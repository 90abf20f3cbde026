// Stands in here for the XML-RPC.NET client library (CookComputing.XmlRpc); written for this
// project from its callers, not the maker's code.
using System;
using System.Collections;

namespace CookComputing.XmlRpc
{
    /// <summary>
    /// An XML-RPC struct: a Hashtable with string keys that enumerates its members in the order
    /// they were added (the order in which the server sent them, for replies).
    /// </summary>
    public class XmlRpcStruct : Hashtable, IEnumerable
    {
        private readonly ArrayList _order = new ArrayList();

        public override void Add(object key, object value)
        {
            base.Add(CheckKey(key), value);
            _order.Add(key);
        }

        public override object this[object key]
        {
            get => base[key];
            set
            {
                if (!base.ContainsKey(CheckKey(key))) _order.Add(key);
                base[key] = value;
            }
        }

        public override void Remove(object key)
        {
            if (base.ContainsKey(key)) { base.Remove(key); _order.Remove(key); }
        }

        public override void Clear()
        {
            base.Clear();
            _order.Clear();
        }

        public override ICollection Keys => _order.ToArray();

        public override ICollection Values
        {
            get
            {
                var values = new object[_order.Count];
                for (var i = 0; i < values.Length; i++) values[i] = base[_order[i]];
                return values;
            }
        }

        public override void CopyTo(Array array, int arrayIndex)
        {
            foreach (DictionaryEntry entry in this) array.SetValue(entry, arrayIndex++);
        }

        public override IDictionaryEnumerator GetEnumerator() => new OrderedEnumerator(this);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static object CheckKey(object key)
        {
            if (!(key is string))
                throw new ArgumentException("XmlRpcStruct keys must be strings.", nameof(key));
            return key;
        }

        private sealed class OrderedEnumerator : IDictionaryEnumerator
        {
            private readonly XmlRpcStruct _owner;
            private readonly object[] _keys;
            private int _index = -1;

            public OrderedEnumerator(XmlRpcStruct owner)
            {
                _owner = owner;
                _keys = owner._order.ToArray();
            }

            public DictionaryEntry Entry
            {
                get
                {
                    if (_index < 0 || _index >= _keys.Length) throw new InvalidOperationException();
                    return new DictionaryEntry(_keys[_index], _owner[_keys[_index]]);
                }
            }

            public object Key => Entry.Key;
            public object Value => Entry.Value;
            public object Current => Entry;
            public bool MoveNext() => ++_index < _keys.Length;
            public void Reset() => _index = -1;
        }
    }
}
