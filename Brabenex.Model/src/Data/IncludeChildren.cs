/*
 * Collects child paths to include when loading entities, keeping each path once and in insertion
 * order. Include returns the same instance so that calls can be chained. IncludeChildrenFor<T>
 * reports its entity type through Type, and its new Include overloads keep the chain typed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

using Brabenex.Model.Data.Entities;

namespace Brabenex.Model.Data
{
    public class IncludeChildren : ICollection<string>
    {
        /// <summary>
        /// The base DontCare is null, while IncludeChildrenFor&lt;T&gt;.DontCare is a non-null
        /// empty instance, so a null check matches only the base one.
        /// </summary>
        public const IncludeChildren DontCare = null;

        /// <summary>
        /// Empty is one shared mutable instance, so adding to it changes it for every holder.
        /// </summary>
        public static readonly IncludeChildren Empty = new IncludeChildren();

        private List<string> items;

        public virtual Type Type {
            get { return typeof (object); }
        }

        /// <summary>
        /// With no arguments, params passes an empty array, giving an empty collection.
        /// </summary>
        public IncludeChildren(params string[] childrenPaths)
        {
            items = new List<string>();
            Add(childrenPaths);
        }

        public IncludeChildren Include(string path)
        {
            Add(path);
            return this;
        }

        public IncludeChildren Include(params string[] childrenPaths)
        {
            Add(childrenPaths);
            return this;
        }

        public void Add(params string[] childrenPaths)
        {
            // A null array is ignored rather than throwing.
            if (childrenPaths != null) {
                foreach (var p in childrenPaths) {
                    Add(p);
                }
            }
        }

        public void Add(string path)
        {
            // Duplicates are dropped by a linear search, so each Add costs time proportional to
            // Count.
            if (!items.Contains(path)) {
                items.Add(path);
            }
        }

        #region ICollection Members

        public void Clear()
        {
            items.Clear();
        }

        public bool Contains(string item)
        {
            return items.Contains(item);
        }

        public void CopyTo(string[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public int Count {
            get { return items.Count; }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        public bool Remove(string item)
        {
            return items.Remove(item);
        }

        #endregion

        #region IEnumerable<string> Members

        public IEnumerator<string> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        #endregion
    }

    public class IncludeChildrenFor<T> : IncludeChildren
    {
        public static readonly new IncludeChildrenFor<T> DontCare = new IncludeChildrenFor<T>();

        public IncludeChildrenFor(params string[] includePaths)
            : base(includePaths)
        {
        }

        public override Type Type {
            get { return typeof (T); }
        }

        /// <summary>
        /// These hide the base Include, so chained calls on the generic type return
        /// IncludeChildrenFor&lt;T&gt;; through a base-typed reference the base versions run
        /// instead.
        /// </summary>
        public new IncludeChildrenFor<T> Include(string path)
        {
            Add(path);
            return this;
        }

        public new IncludeChildrenFor<T> Include(params string[] childrenPaths)
        {
            Add(childrenPaths);
            return this;
        }
    }
}
