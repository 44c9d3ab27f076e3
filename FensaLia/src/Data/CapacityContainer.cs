/*
 * Caps how many nodes of each concrete type can be held. Create registers a type with its
 * capacity, and Add finds the list by the node's exact runtime type, so a type never passed to
 * Create makes the lookup in Add throw.
 */
using FensaLia.Nodes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace FensaLia.Data
{
    public static class CapacityContainer
    {
        private static readonly Dictionary<Type, int> container_sizes = new Dictionary<Type, int>();
        private static readonly Dictionary<Type, List<Node>> containers = new Dictionary<Type, List<Node>>();

        public static void Create<T>(int size) where T : Node
        {
            var t = typeof(T);
            // A second Create for the same type keeps the first capacity and list.
            if (containers.ContainsKey(t))
                return;

            container_sizes[t] = size;
            containers[t] = new List<Node>(size);
        }

        public static void Add(Node node, Action<Node> afterAdded)
        {
            var t = node.GetType();
            var size = container_sizes[t];
            var container = containers[t];

            // A full list drops the node without calling afterAdded.
            if (container.Count == size)
                return;

            // Replaces any earlier OnRemoveFromParent handler; running it frees a slot for a later
            // Add.
            node.OnRemoveFromParent = () => container.Remove(node);
            container.Add(node);
            afterAdded.Invoke(node);
        }
    }
}
