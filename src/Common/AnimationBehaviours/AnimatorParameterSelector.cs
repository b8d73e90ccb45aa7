/*
 * A marker attribute with no members, put on string fields that name animator parameters.
 */
using UnityEngine;

namespace Belmera.Common.AnimationBehaviours
{
    public class AnimatorParameterSelector : PropertyAttribute
    {

    }
}
