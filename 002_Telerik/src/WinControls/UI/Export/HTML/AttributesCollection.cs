/*
 * Stores an HTML element's attribute names and values in a private Hashtable. The public members
 * are string-typed, and the explicit IDictionary and ICollection members convert or cast to string
 * before delegating to them. Adding a key that already exists replaces its value, so each
 * attribute appears at most once when the element is rendered. Enumeration returns Hashtable
 * entries, so the order is not the order of insertion.
 */
#region Usings

using System.Collections;

#endregion

namespace Telerik.WinControls.UI.Export.HTML
{
    /// <summary>
    /// Keeps attributes for an html element
    /// </summary>
    public class AttributesCollection : IAttributesCollection
    {
        #region Fields
        private IDictionary table;
        #endregion

        public AttributesCollection(IDictionary dictionary)
        {
            // Copies the given entries into a new Hashtable, so later changes to the passed
            // dictionary do not reach this collection, and changes here do not reach the
            // dictionary.
            table = new Hashtable(dictionary);
        }

        public AttributesCollection()
            : this(new Hashtable())
        {
        }

        public void Add(string key, string value)
        {
            // An existing key is overwritten rather than passed to Hashtable.Add, which would
            // throw ArgumentException. For example, Add("align","left") followed by
            // Add("align","right") leaves one entry whose value is "right".
            if (table.Contains(key))
            {
                table[key] = value;
            }
            else
            {
                table.Add(key, value);
            }
        }

        public void Clear()
        {
            table.Clear();
        }

        public bool Contains(string key)
        {
            return table.Contains(key);
        }

        public IDictionaryEnumerator GetEnumerator()
        {
            return table.GetEnumerator();
        }

        #region IDictionary Members

        public bool IsFixedSize
        {
            get { return table.IsFixedSize; }
        }

        public bool IsReadOnly
        {
            get { return table.IsReadOnly; }
        }

        public ICollection Keys
        {
            get { return table.Keys; }
        }

        public void Remove(string key)
        {
            table.Remove(key);
        }

        public ICollection Values
        {
            get { return table.Values; }
        }

        public string this[string key]
        {
            get
            {
                // Returns null for a missing key, and also for a stored value that is not a
                // string, such as one copied in through the constructor's dictionary.
                return table[key] as string;
            }
            set
            {
                table[key] = value;
            }
        }

        #endregion

        #region IDictionary Members

        void IDictionary.Add(object key, object value)
        {
            // Both arguments are converted with ToString, so a null key or value throws
            // NullReferenceException, and any other value is stored as its text.
            this.Add(key.ToString(), value.ToString());
        }

        void IDictionary.Clear()
        {
            Clear();
        }

        bool IDictionary.Contains(object key)
        {
            // The key is cast rather than converted, so a key of any non-string type throws
            // InvalidCastException on this path.
            return Contains((string)key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return GetEnumerator();
        }

        bool IDictionary.IsFixedSize
        {
            get { return IsFixedSize; }
        }

        bool IDictionary.IsReadOnly
        {
            get { return IsReadOnly; }
        }

        ICollection IDictionary.Keys
        {
            get { return Keys; }
        }

        void IDictionary.Remove(object key)
        {
            Remove((string)key);
        }

        ICollection IDictionary.Values
        {
            get { return Values; }
        }

        object IDictionary.this[object key]
        {
            get
            {
                return this[(string)key];
            }
            set
            {
                this[(string)key] = (string)value;
            }
        }

        #endregion

        #region ICollection Members

        public void CopyTo(string[] array, int index)
        {
            // Copies only the values, not the keys, into the array starting at index, in the
            // Hashtable's enumeration order.
            table.Values.CopyTo(array, index);
        }

        public int Count
        {
            get { return table.Count; }
        }

        public bool IsSynchronized
        {
            get { return table.IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return table.SyncRoot; }
        }

        #endregion

        #region ICollection Members

        void ICollection.CopyTo(System.Array array, int index)
        {
            // The cast requires a string[]; any other array type throws InvalidCastException.
            CopyTo((string[])array, index);
        }

        int ICollection.Count
        {
            get { return Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return IsSynchronized; }
        }

        object ICollection.SyncRoot
        {
            get { return SyncRoot; }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return table.GetEnumerator();
        }

        #endregion
    }
}
