// Stand-in for the UniRx plug-in's Unity.Linq (LINQ to GameObject): tree traversal over the engine stand-in's transforms.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        /// <summary>The child (or path below, as Transform.Find) with this name, or null.</summary>
        public static GameObject Child(this GameObject origin, string name)
        {
            if (origin == null) return null;
            var child = origin.transform.Find(name);
            if (child == null) return null;
            return child.gameObject;
        }

        public static IEnumerable<GameObject> Children(this GameObject origin)
        {
            if (origin == null) yield break;
            foreach (Transform t in origin.transform) yield return t.gameObject;
        }

        public static IEnumerable<GameObject> ChildrenAndSelf(this GameObject origin)
        {
            if (origin == null) yield break;
            yield return origin;
            foreach (var g in Children(origin)) yield return g;
        }

        public static GameObject Parent(this GameObject origin)
        {
            if (origin == null) return null;
            var p = origin.transform.parent;
            return p == null ? null : p.gameObject;
        }

        public static IEnumerable<GameObject> Ancestors(this GameObject origin)
        {
            if (origin == null) yield break;
            for (var p = origin.transform.parent; p != null; p = p.parent) yield return p.gameObject;
        }

        public static IEnumerable<GameObject> AncestorsAndSelf(this GameObject origin)
        {
            if (origin == null) yield break;
            yield return origin;
            foreach (var g in Ancestors(origin)) yield return g;
        }

        /// <summary>All objects below, depth first in child order, inactive ones included. descendIntoChildren
        /// (when given) decides whether the children of a transform are visited.</summary>
        public static IEnumerable<GameObject> Descendants(this GameObject origin, Func<Transform, bool> descendIntoChildren = null)
        {
            if (origin == null) yield break;
            foreach (Transform t in origin.transform)
                foreach (var g in DescendantsAndSelfCore(t, descendIntoChildren)) yield return g;
        }

        public static IEnumerable<GameObject> DescendantsAndSelf(this GameObject origin, Func<Transform, bool> descendIntoChildren = null)
        {
            if (origin == null) yield break;
            foreach (var g in DescendantsAndSelfCore(origin.transform, descendIntoChildren)) yield return g;
        }

        static IEnumerable<GameObject> DescendantsAndSelfCore(Transform t, Func<Transform, bool> descend)
        {
            yield return t.gameObject;
            if (descend != null && !descend(t)) yield break;
            foreach (Transform c in t)
                foreach (var g in DescendantsAndSelfCore(c, descend)) yield return g;
        }

        public static IEnumerable<GameObject> Children(this IEnumerable<GameObject> source)
        {
            foreach (var g in source) foreach (var c in Children(g)) yield return c;
        }

        public static IEnumerable<GameObject> Descendants(this IEnumerable<GameObject> source, Func<Transform, bool> descendIntoChildren = null)
        {
            foreach (var g in source) foreach (var c in Descendants(g, descendIntoChildren)) yield return c;
        }

        /// <summary>The first component of type T on each object that has one.</summary>
        public static IEnumerable<T> OfComponent<T>(this IEnumerable<GameObject> source) where T : Component
        {
            foreach (var g in source)
            {
                if (g == null) continue;
                var c = g.GetComponent<T>();
                if (c != null) yield return c;
            }
        }

        public static void Destroy(this GameObject self, bool useDestroyImmediate = false, bool detachParent = false)
        {
            if (self == null) return;
            if (detachParent) self.transform.SetParent(null);
            if (useDestroyImmediate) UnityEngine.Object.DestroyImmediate(self);
            else UnityEngine.Object.Destroy(self);
        }

        public static void Destroy(this IEnumerable<GameObject> source, bool useDestroyImmediate = false, bool detachParent = false)
        {
            foreach (var g in new List<GameObject>(source)) Destroy(g, useDestroyImmediate, detachParent);
        }
    }
}
