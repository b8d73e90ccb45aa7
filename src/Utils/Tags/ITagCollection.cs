/*
 * A read-only collection of string tags that can be compared for equality with other tag
 * collections. It offers set-style queries against any tag sequence: a containment test, an
 * intersection test, and intersection and union results.
 */
using System;
using System.Collections.Generic;

namespace Belmera.Utils.Tags
{
    public interface ITagCollection : IEquatable<ITagCollection>, IReadOnlyCollection<string>
    {
        bool Contains(IEnumerable<string>        tagCollection);
        bool HasIntersection(IEnumerable<string>      tagCollection);
        IEnumerable<string> GetIntersection(IEnumerable<string> tagCollection);
        IEnumerable<string> GetUnion(IEnumerable<string>        tagCollection);
    }
}
