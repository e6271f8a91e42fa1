// Stand-in for UnityScript.Lang.Array (UnityScript's list).
using System.Collections;

namespace UnityScript.Lang
{
    /// <summary>
    /// Keeps only length, indexing and Add.
    /// </summary>
    public class Array : CollectionBase
    {
        public int length { get { return Count; } }

        public object this[int index]
        {
            get { return InnerList[index]; }
            set { InnerList[index] = value; }
        }

        public void Add(object value) { InnerList.Add(value); }
    }
}
