/*
 * Reads and writes values in a YAML file of nested mappings, addressed by key paths. The
 * constructor loads the file into one dictionary tree. Get walks that tree; Set creates missing
 * levels, stores the value as invariant-culture text and rewrites the whole file. Both hold the
 * tree's lock, so calls run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Connect.Utilities.ExtensionMethods;
using YamlDotNet.Serialization;

namespace Connect.Configuration
{
    /// <summary>A YAML file of nested mappings: Get reads the value at a key path (throws when it is missing),
    /// Set writes it and saves the file.</summary>
    public class YAML
    {
        private readonly string path;
        private readonly Dictionary<object, object> root;

        public YAML(string path)
        {
            this.path = path;
            // A missing file, or content that deserializes to null, starts an empty tree.
            root = (File.Exists(path) ? new Deserializer().Deserialize<Dictionary<object, object>>(File.ReadAllText(path)) : null)
                ?? new Dictionary<object, object>();
        }

        public T Get<T>(string[] path)
        {
            lock (root)
            {
                object node = root;
                foreach (var key in path)
                    node = ((Dictionary<object, object>) node)[key];
                if (node is T) return (T) node;
                // Nodes that are not a T, such as the strings Set stores, are converted from their
                // invariant-culture text.
                return Convert.ToString(node, CultureInfo.InvariantCulture).ConvertTo<T>();
            }
        }

        public void Set<T>(T value, string[] path)
        {
            lock (root)
            {
                var node = root;
                for (var i = 0; i < path.Length - 1; i++)
                {
                    object child;
                    // A non-mapping value found on the path is replaced by a new mapping, so that
                    // value is lost.
                    if (!node.TryGetValue(path[i], out child) || !(child is Dictionary<object, object>))
                        node[path[i]] = child = new Dictionary<object, object>();
                    node = (Dictionary<object, object>) child;
                }
                node[path[path.Length - 1]] = Convert.ToString(value, CultureInfo.InvariantCulture);
                File.WriteAllText(this.path, new Serializer().Serialize(root));
            }
        }
    }
}
