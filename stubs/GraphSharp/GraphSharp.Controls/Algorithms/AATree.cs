// Small stand-in replacement of the GraphSharp library, written for this project.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GraphSharp.Algorithms.AlgorithmDataStructures
{
    /// <summary>
    /// A balanced search tree (AA tree) of values under number keys, walked in key order.
    /// A key is stored once: adding a key that is there already keeps the first value.
    /// </summary>
    public class AATree<TValue> : IEnumerable<KeyValuePair<double, TValue>>
    {
        private Node root;

        /// <summary>
        /// Number of keys in the tree.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// The values in key order.
        /// </summary>
        public List<TValue> ValueList
        {
            get { return this.Select(pair => pair.Value).ToList(); }
        }

        /// <summary>
        /// Adds the value under the key; false if the key is taken.
        /// </summary>
        public bool Add(double key, TValue value)
        {
            var added = false;
            root = Insert(root, key, value, ref added);
            if (added)
            {
                Count++;
            }
            return added;
        }

        public IEnumerator<KeyValuePair<double, TValue>> GetEnumerator()
        {
            var stack = new Stack<Node>();
            var node = root;
            while (stack.Count > 0 || node != null)
            {
                if (node != null)
                {
                    stack.Push(node);
                    node = node.Left;
                }
                else
                {
                    node = stack.Pop();
                    yield return new KeyValuePair<double, TValue>(node.Key, node.Value);
                    node = node.Right;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static Node Insert(Node node, double key, TValue value, ref bool added)
        {
            if (node == null)
            {
                added = true;
                return new Node(key, value);
            }
            if (key < node.Key)
            {
                node.Left = Insert(node.Left, key, value, ref added);
            }
            else if (key > node.Key)
            {
                node.Right = Insert(node.Right, key, value, ref added);
            }
            else
            {
                return node;
            }
            return Split(Skew(node));
        }

        /// <summary>
        /// Turns a left horizontal link into a right one.
        /// </summary>
        private static Node Skew(Node node)
        {
            if (node.Left != null && node.Left.Level == node.Level)
            {
                var left = node.Left;
                node.Left = left.Right;
                left.Right = node;
                return left;
            }
            return node;
        }

        /// <summary>
        /// Breaks two right horizontal links in a row by raising the middle node.
        /// </summary>
        private static Node Split(Node node)
        {
            if (node.Right?.Right != null && node.Right.Right.Level == node.Level)
            {
                var right = node.Right;
                node.Right = right.Left;
                right.Left = node;
                right.Level++;
                return right;
            }
            return node;
        }

        private sealed class Node
        {
            public Node(double key, TValue value)
            {
                Key = key;
                Value = value;
                Level = 1;
            }

            public double Key { get; }

            public TValue Value { get; }

            public int Level { get; set; }

            public Node Left { get; set; }

            public Node Right { get; set; }
        }
    }
}
