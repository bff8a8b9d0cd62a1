/*
 * Builds a character trie of stored words and scans text for them, either rejecting text that
 * contains one or masking each occurrence with '*'. Each FNode holds one UTF-16 code unit and
 * keeps its children in a list sorted by key. FTreeHelper finds and inserts children by binary
 * search, and FTree holds the top-level list itself rather than a root node. InsertWord walks or
 * creates one node per character and flags the last one as terminated. Process(char[], ...) walks
 * from a start position to find the longest stored word, and both Validate and Process(string)
 * call it at successive positions.
 */
using System.Collections.Generic;

namespace Swift
{
    // tree的helper
    public class FTreeHelper
    {
        // 插入input值
        public static FNode BinaryInsert(ushort key, List<FNode> childs)
        {
            // Returns the existing child with this key or inserts a new one, keeping the list
            // ascending, so a key is never added twice.
            FNode node = null;
            if (childs.Count == 0)
            {
                node = new FNode(key);
                childs.Add(node);
                return node;
            }
            int low = 0;
            int high = childs.Count - 1;
            int mid = childs.Count / 2;
            while (low <= high)
            {
                if (key > childs[mid].key)
                {
                    low = mid + 1;
                }
                else if (key < childs[mid].key)
                {
                    high = mid - 1;
                }
                else
                {
                    //已经存在
                    return childs[mid];
                }
                mid = (low + high) / 2;
            }
            // After the loop low > high and mid is next to the insertion point, so one comparison
            // picks the slot. Example: for keys [10,20,30] and key 25, mid goes to 1 (25>20,
            // low=2), then 2 (25<30, high=1), then (2+1)/2=1; since 25>20 the new node goes at 2,
            // giving [10,20,25,30].
            node = new FNode(key);
            if (key > childs[mid].key)
            {
                childs.Insert(mid + 1, node);
            }
            else
            {
                childs.Insert(mid, node);
            }
            return node;
        }

        // 搜索key
        public static FNode BinarySearch(int key, List<FNode> childs)
        {
            // Returns null for an empty list or an absent key; the int key is compared against the
            // ushort node keys.
            if (childs.Count == 0)
            {
                return null;
            }
            int low = 0;
            int high = childs.Count - 1;
            int mid = childs.Count / 2;
            while (low <= high)
            {
                if (key > childs[mid].key)
                {
                    low = mid + 1;
                }
                else if (key < childs[mid].key)
                {
                    high = mid - 1;
                }
                else
                {
                    return childs[mid];
                }
                mid = (low + high) / 2;
            }
            return null;
        }
    }

    // FTree 节点结构
    public class FNode
    {
        public FNode(ushort key)
        {
            // childs stays null until the first InsertChild, so leaf nodes hold no list;
            // BinarySearch treats null as having no children.
            this.key = key;
            this.terminated = false;
        }

        // child在整个tree中的ID
        public ushort key;
        // node是否是终止的
        public bool terminated;

        // 有序数组
        public List<FNode> childs;

        // 插入child
        public FNode InsertChild(ushort key)
        {
            if (childs == null)
            {
                childs = new List<FNode>();
            }
            return FTreeHelper.BinaryInsert(key, childs);
        }

        // 搜索child
        public FNode BinarySearch(ushort key)
        {
            if (childs == null)
            {
                return null;
            }
            return FTreeHelper.BinarySearch(key, childs);
        }
    }

    public class FTree
    {
        /// <summary>
        /// First characters of all stored words, kept sorted by BinaryInsert.
        /// </summary>
        public List<FNode> childs = new List<FNode>();

        // 插入一个单词
        public void InsertWord(string word)
        {
            // Null or empty words are ignored; otherwise the loop runs at least once, so node is
            // set when terminated is marked. A word that is a prefix of one already stored only
            // flags an existing node.
            if (string.IsNullOrEmpty(word))
            {
                return;
            }
            char[] chars = word.ToCharArray();
            int index = 0;
            FNode node = null;
            while (index < chars.Length)
            {
                // Each UTF-16 code unit is a key, so a surrogate pair takes two nodes.
                ushort c = chars[index++];
                if (node == null)
                {
                    node = FTreeHelper.BinaryInsert(c, childs);
                }
                else
                {
                    node = node.InsertChild(c);
                }
            }
            //标记已经插入一个单词
            node.terminated = true;
        }

        // 检查字符串中是否不含已插入的单词
        public bool Validate(string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return true;
            }
            char[] chars = word.ToCharArray();
            // Returns false as soon as any position starts a stored word; null or empty text is
            // true.
            for (int i = 0; i < chars.Length; ++i)
            {
                int result = 0;
                if (Process(chars, i, ref result))
                {//如果第i个位置可以匹配，则匹配失败
                    return false;
                }
            }
            return true;
        }

        // 处理指定的字符串，匹配到的单词使用'*'替换
        public string Process(string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return "";
            }
            char[] chars = word.ToCharArray();
            int i = 0;
            while (i < chars.Length)
            {
                int result = 0;
                // result is the exclusive end of the longest match from i, so i..result-1 become
                // '*' and scanning resumes at result, and matches never overlap. With words "ab"
                // and "abcd", "xabcz" becomes "x**cz" and "xabcdz" becomes "x****z".
                if (Process(chars, i, ref result))
                {
                    while (i < result)
                    {
                        chars[i++] = '*';
                    }
                }
                else
                {//如果当前不能匹配，则处理下一个
                    i++;
                }
            }
            return new string(chars);
        }

        // 从offset开始处理字符，这时我们认为前方的字符属于可以进行匹配的，result返回结束的offset
        // 例如: 上上上xyz， 从offset= 3开始处理 
        public bool Process(char[] chs, int offset, ref int result)
        {
            FNode node = null;
            // -1 means no match yet. The walk goes on past terminated nodes to find longer words
            // and stops at the end of the array or when the next character has no child; true only
            // if some terminated node was reached.
            result = -1;
            int i = offset;
            while (i < chs.Length)
            {
                ushort c = chs[i++];
                if (node == null)
                {
                    node = FTreeHelper.BinarySearch(c, childs);
                }
                else
                {
                    node = node.BinarySearch(c);
                }
                if (node == null)
                {
                    break;
                }
                if (node.terminated)
                {
                    result = i;
                }
            }
            return result != -1;
        }
    }
}
