using UnityEngine;

namespace Belmera.Utils.Singleton
{
    public abstract class SceneSingleton<T> : MonoBehaviour
        where T : SceneSingleton<T>
    {
        private static T _instance;
        private static int _destroyedFrame = -1;

        /// <summary>
        /// The instance in the scene, found or created on first use; null in the frame it is destroyed in, while its scene is torn down.
        /// </summary>
        public static T Instance
        {
            get
            {
                bool tornDown = _destroyedFrame == Time.frameCount;
                if (_instance == null && !tornDown)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null && !typeof(T).IsAbstract)
                    {
                        new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }

                return tornDown || _instance == null ? null : _instance;
            }
        }

        protected abstract void Init();

        protected virtual void Awake()
        {
            _instance = (T)this;
            _destroyedFrame = -1;
            Init();
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(_instance, this))
            {
                _destroyedFrame = Time.frameCount;
            }
        }
    }
}
