/*
 * Represents a tree of INode items that Json.NET can read and write, and flattens it into a
 * depth-first list. The static FlatenTree sorts each group of siblings by Order, writes each
 * item's Level and recurses into its children. The instance FlatenTree does the same starting from
 * one node. Parent is not read while flattening.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class Node<T> where T : class, INode
    {
        [JsonProperty(PropertyName = "a")]
        public T Source { get; set; }
        
        [JsonProperty(PropertyName = "b")]
        public Node<T> Parent { get; set; }
        
        [JsonProperty(PropertyName = "c")]
        public IList<Node<T>> Children { get; set; }

        /// <summary>
        /// Each node is followed by its whole subtree before the next sibling. For example, roots A
        /// (Order 2) and B (Order 1), where B has a child C, flattened from level 0 give B(0),
        /// C(1), A(0).
        /// </summary>
        public static List<T> FlatenTree(IEnumerable<Node<T>> items, int level)
        {
            var ret = new List<T>();
            var all = items.OrderBy(x => x.Source.Order);
            foreach (var node in all)
            {
                // Level is written onto the source item itself, so flattening changes the items
                // that were passed in.
                node.Source.Level = level;
                ret.Add(node.Source);

                var childLevel = level + 1;
                if (node.Children?.Any() == true)
                {
                    var children = FlatenTree(node.Children, childLevel);
                    ret.AddRange(children);
                }
            }

            return ret;
        }
        
        /// <summary>
        /// The starting node is added first at the given level without sorting; only its children
        /// are ordered by Order.
        /// </summary>
        public List<T> FlatenTree(int level)
        {
            var ret = new List<T>();
 
            Source.Level = level;
            ret.Add(Source);

            var childLevel = level + 1;
            if (Children?.Any() == true)
            {
                var children = FlatenTree(Children, childLevel);
                ret.AddRange(children);
            }

            return ret;
        }
    }
}
