/*
 * Array and object node types for the SimpleJSON tree. JSONArray keeps children in a list and
 * JSONClass keeps them in a dictionary keyed by name. Both override the JSONNode indexers, Count,
 * Add, Remove and Children, and both can write compact text, indented text, formatted JSON and a
 * binary form. Reading a missing array index or object key returns a new JSONLazyCreator bound to
 * the node, not null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;

namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return new JSONLazyCreator(this);
                return m_List[aIndex];
            }
            set
            {
                // An out-of-range write appends. For example, arr[-1] = x or arr[Count] = x adds x
                // at the end.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    m_List.Add(value);
                else
                    m_List[aIndex] = value;
            }
        }

        /// <summary>
        /// Arrays have no keys. A string read gives a lazy creator, and a string write appends the
        /// value.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this); }
            set { m_List.Add(value); }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        /// <summary>
        /// The key is ignored, and the item is appended.
        /// </summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            var tmp = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return tmp;
        }

        /// <summary>
        /// Returns aNode whether or not the list held it.
        /// </summary>
        public override JSONNode Remove(JSONNode aNode)
        {
            m_List.Remove(aNode);
            return aNode;
        }

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (JSONNode N in m_List)
                    yield return N;
            }
        }

        public IEnumerator GetEnumerator()
        {
            foreach (JSONNode N in m_List)
                yield return N;
        }

        public override string ToString()
        {
            string tmp = "[ ";
            
            foreach (JSONNode N in m_List)
            {
                // "[ " is 2 characters, so only entries after the first get a comma.
                if (tmp.Length > 2)
                    tmp += ", ";
                tmp += N.ToString();
            }
            
            tmp += " ]";
            
            return tmp;
        }

        public override string ToString(string aPrefix)
        {
            string tmp = "[ ";
            
            foreach (JSONNode N in m_List)
            {
                // Each entry adds a newline and indent, so from the second entry on the length
                // passes 3 and a comma is inserted.
                if (tmp.Length > 3)
                    tmp += ", ";
                tmp += "\n" + aPrefix + "   ";
                tmp += N.ToString(aPrefix + "   ");
            }
            
            tmp += "\n" + aPrefix + "]";
            
            return tmp;
        }

        public override string ToJSON(int prefix)
        {
            // The indent is (prefix + 1) * 2 spaces. For example, prefix 0 gives 2 spaces, and the
            // closing bracket uses the same indent.
            String s = new string(' ', (prefix + 1) * 2);
            String tmp = "[ ";

            foreach (JSONNode N in m_List)
            {
                if (tmp.Length > 3)
                    tmp += ", ";

                tmp += "\n" + s;
                tmp += N.ToJSON(prefix + 1);
            }

            tmp += "\n" + s + "]";

            return tmp;
        }

        /// <summary>
        /// Writes a tag byte, an Int32 count, then each child recursively. A reader must consume
        /// them in the same order.
        /// </summary>
        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Array);
            aWriter.Write(m_List.Count);
            for (int i = 0; i < m_List.Count; i++)
            {
                m_List[i].Serialize(aWriter);
            }
        }
    }
    // End of JSONArray

    public class JSONClass : JSONNode, IEnumerable
    {
        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                if (m_Dict.ContainsKey(aKey))
                    return m_Dict[aKey];
                else
                    return new JSONLazyCreator(this, aKey);
            }
            set
            {
                if (m_Dict.ContainsKey(aKey))
                    m_Dict[aKey] = value;
                else
                    m_Dict.Add(aKey, value);
            }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                // Unlike the string indexer, an out-of-range int read returns null. ElementAt
                // walks the dictionary, so positions follow its enumeration order, and the cost is
                // linear.
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return null;
                return m_Dict.ElementAt(aIndex).Value;
            }
            set
            {
                // An out-of-range write is ignored, not appended.
                if (aIndex < 0 || aIndex >= m_Dict.Count)
                    return;
                string key = m_Dict.ElementAt(aIndex).Key;
                m_Dict[key] = value;
            }
        }

        public override int Count
        {
            get { return m_Dict.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            // A null or empty key is stored under a new GUID string, so unnamed items are still
            // kept and never overwrite each other.
            if (!string.IsNullOrEmpty(aKey))
            {
                if (m_Dict.ContainsKey(aKey))
                    m_Dict[aKey] = aItem;
                else
                    m_Dict.Add(aKey, aItem);
            }
            else
                m_Dict.Add(Guid.NewGuid().ToString(), aItem);
        }

        public override JSONNode Remove(string aKey)
        {
            if (!m_Dict.ContainsKey(aKey))
                return null;
            JSONNode tmp = m_Dict[aKey];
            m_Dict.Remove(aKey);
            return tmp;
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_Dict.Count)
                return null;
            var item = m_Dict.ElementAt(aIndex);
            m_Dict.Remove(item.Key);
            return item.Value;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            try
            {
                // First throws when no value matches, and the catch turns that into a null result.
                var item = m_Dict.Where(k => k.Value == aNode).First();
                m_Dict.Remove(item.Key);
                return aNode;
            }
            catch
            {
                return null;
            }
        }

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (KeyValuePair<string, JSONNode> N in m_Dict)
                    yield return N.Value;
            }
        }

        /// <summary>
        /// Unlike Children, this yields KeyValuePair entries, not the bare nodes.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
                yield return N;
        }

        public override string ToString()
        {
            string tmp = "{";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                // After "{" the length is 1, so the first entry gets no comma and every later one
                // does.
                if (tmp.Length > 2)
                    tmp += ", ";
                tmp += "\"" + Escape(N.Key) + "\":" + N.Value.ToString();
            }
            tmp += "}";
            return tmp;
        }

        public override string ToString(string aPrefix)
        {
            string tmp = "{ ";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                if (tmp.Length > 3)
                    tmp += ", ";
                tmp += "\n" + aPrefix + "   ";
                tmp += "\"" + Escape(N.Key) + "\" : " + N.Value.ToString(aPrefix + "   ");
            }
            tmp += "\n" + aPrefix + "}";
            return tmp;
        }

        public override string ToJSON(int prefix)
        {
            var sb = new StringBuilder();
            String s = new string(' ', (prefix + 1) * 2);
            sb.Append("{ ");
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                if (sb.Length > 3)
                    sb.Append(", ");
                sb.Append("\n");
                sb.Append(s);
                sb.Append(string.Format("\"{0}\": {1}", N.Key, N.Value.ToJSON(prefix + 1)));
            }

            sb.Append("\n").Append(s).Append("}");
            return sb.ToString();
        }

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // Writes a tag byte, an Int32 count, then for each entry its key string and its value
            // recursively.
            aWriter.Write((byte)JSONBinaryTag.Class);
            aWriter.Write(m_Dict.Count);
            foreach (string K in m_Dict.Keys)
            {
                aWriter.Write(K);
                m_Dict[K].Serialize(aWriter);
            }
        }
    }
    // End of JSONClass
}
