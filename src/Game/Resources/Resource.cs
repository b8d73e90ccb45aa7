/*
 * Defines a resource as an asset created from the editor menu, holding a persistence flag and an
 * array of sprites, both exposed read-only to code.
 */
using UnityEngine;

namespace Belmera.Game.Resources
{
    [CreateAssetMenu(menuName = "Belmera/Resource/New resource")]
    public class Resource : ScriptableObject
    {
        #region Variables
        [SerializeField]
        private bool _persistent;
        [SerializeField]
        private Sprite[] _sprite;
        #endregion

        #region Properties

        public bool Persistent
        {
            get => _persistent;
        }

        public Sprite[] Sprite
        {
            get => _sprite;
        }
        #endregion
    }
}
