// Stands in for the ObtaRa table library: DataTable<T>, a serializable table of rows read from a
// config asset. The rows sit in one public list field, so the Resources JSON loader fills a table
// from a JSON array of rows.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ObtaRa
{
    /// <summary>
    /// Not sealed: the game derives one table class per row type, and some add fields of their own.
    /// </summary>
    [Serializable]
    public class DataTable<T> : IEnumerable<T>
    {
        public List<T> rows = new List<T>();

        public int Count
        {
            get { return rows == null ? 0 : rows.Count; }
        }

        /// <summary>
        /// An index outside 0..Count-1 throws, as a list does.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (rows == null)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return rows[index];
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (rows == null)
            {
                yield break;
            }
            foreach (T row in rows)
            {
                yield return row;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
