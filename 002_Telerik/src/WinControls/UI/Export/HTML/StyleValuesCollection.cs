#region Usings

using System;
using System.Collections;

#endregion

namespace Telerik.WinControls.UI.Export.HTML
{
    /// <summary>
    /// Keeps style values for an html element. Add(string, string) replaces a value, while
    /// IDictionary.Add throws on a key already present.
    /// </summary>
    public class StyleValuesCollection : AttributesCollection, IStyleValuesCollection, IDictionary
    {
        void IDictionary.Add(object key, object value)
        {
            if (this.Contains(key.ToString()))
            {
                throw new ArgumentException("The style already holds " + key);
            }

            this.Add(key.ToString(), value.ToString());
        }

        /// <summary>
        /// Equal when both hold the same keys with the same values.
        /// </summary>
        public override bool Equals(object obj)
        {
            StyleValuesCollection other = obj as StyleValuesCollection;
            if (other == null || other.Count != this.Count)
            {
                return false;
            }

            foreach (DictionaryEntry entry in this)
            {
                if (!other.Contains((string)entry.Key) || other[(string)entry.Key] != (string)entry.Value)
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            return this.Count;
        }
    }
}
