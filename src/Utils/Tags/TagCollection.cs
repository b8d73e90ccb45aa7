using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belmera.Utils.Tags
{
    [Serializable]
    public class TagCollection : ITagCollection
    {
        [SerializeField] private List<string> _tags = new List<string>();

        public int Count => _tags.Count;

        public bool Contains(IEnumerable<string> tagCollection)
        {
            return tagCollection.All(_tags.Contains);
        }

        public bool HasIntersection(IEnumerable<string> tagCollection)
        {
            return tagCollection.Any(_tags.Contains);
        }

        public IEnumerable<string> GetIntersection(IEnumerable<string> tagCollection)
        {
            return _tags.Intersect(tagCollection);
        }

        public IEnumerable<string> GetUnion(IEnumerable<string> tagCollection)
        {
            return _tags.Union(tagCollection);
        }

        public bool Equals(ITagCollection other)
        {
            return other != null && other.Count == Count && Contains(other);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return _tags.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
