/*
 * State data for area components: the tags an object must intersect to be tracked, and the spheres
 * that decide inside versus outside.
 */
using System.Collections.Generic;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Common.Areas
{
    public abstract class AbstractAreaComponentState : BaseComponentState<AbstractAreaComponentStateType>
    {
        [SerializeField] private TagCollection _affectedObjectsTags;
        [SerializeField] private List<Area> _areas;

        public TagCollection AffectedObjectsTags => _affectedObjectsTags;
        public IEnumerable<Area> Areas => _areas;
    }
}
