/*
 * Holds the navigation graph's editor and gizmo colors, the vertex handle size and a list of
 * direction values in one asset. Instance loads the asset from Resources by name on first access
 * and caches it. FormerlySerializedAs lets values stored under the listed names load into these
 * fields.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Belmera.Game.NavGraph
{
    public class NavGraphSettings : ScriptableObject
    {
        /// <summary>
        /// Read through VertexEditorSize.
        /// </summary>
        [SerializeField]
        private float _vertexEditorSize;

        [FormerlySerializedAs("_normalColor")]
        [SerializeField]
        private Color _normalEditorColor;

        [SerializeField]
        private Color _normalGizmoColor;

        [SerializeField]
        private Color _selectedColor;

        [FormerlySerializedAs("_pointColor")]
        [SerializeField]
        private Color _pointEditorColor;

        [SerializeField]
        private Color _pointGizmoColor;

        [FormerlySerializedAs("_obstaclePointColor")]
        [SerializeField]
        private Color _obstacleEditorPointColor;

        [SerializeField]
        private Color _obstacleGizmoPointColor;

        /// <summary>
        /// Read through AgentColor.
        /// </summary>
        [SerializeField]
        private Color _agentColor;

        /// <summary>
        /// Returned as the same array through PossibleDirections.
        /// </summary>
        [SerializeField]
        private float[] _possibleDirections;

        /// <summary>
        /// Shared cache filled by the first successful load.
        /// </summary>
        private static NavGraphSettings _instance;

        //*************************************************
        // IO
        //*************************************************

        public float VertexEditorSize
        {
            get { return _vertexEditorSize; }
        }

        public Color NormalEditorColor
        {
            get { return _normalEditorColor; }
        }

        public Color SelectedColor
        {
            get { return _selectedColor; }
        }
        
        public Color PointEditorColor
        {
            get { return _pointEditorColor; }
        }

        public Color ObstacleEditorPointColor
        {
            get { return _obstacleEditorPointColor; }
        }

        public Color AgentColor
        {
            get { return _agentColor; }
        }

        public Color NormalGizmoColor
        {
            get { return _normalGizmoColor; }
        }

        public Color PointGizmoColor
        {
            get { return _pointGizmoColor; }
        }

        public Color ObstacleGizmoPointColor
        {
            get { return _obstacleGizmoPointColor; }
        }

        public float[] PossibleDirections
        {
            get { return _possibleDirections; }
        }

        //*************************************************
        // Instance
        //*************************************************

        public static NavGraphSettings Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed asset as missing, which
                // causes a reload.
                if(_instance != null)
                {
                    return _instance;
                }

                // Resources.Load returns null when no asset named NavGraphSettings exists in a
                // Resources folder; a null result is cached and the next access tries again.
                _instance = UnityEngine.Resources.Load<NavGraphSettings>("NavGraphSettings");
                return _instance;
            }
        }
    }
}
