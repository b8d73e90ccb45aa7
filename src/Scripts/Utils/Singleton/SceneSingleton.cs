using UnityEngine;

namespace Belmera.Utils.Singleton
{
    public abstract class SceneSingleton<T> : MonoBehaviour
        where T : SceneSingleton<T>
    {
        private static T _instance;
        private static bool _destroyed;

        /// <summary>
        /// The instance in the scene, found or created on first use; null once it is destroyed.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null && !_destroyed)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null && !typeof(T).IsAbstract)
                    {
                        new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }

                return _destroyed || _instance == null ? null : _instance;
            }
        }

        protected abstract void Init();

        protected virtual void Awake()
        {
            _instance = (T)this;
            _destroyed = false;
            Init();
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(_instance, this))
            {
                _destroyed = true;
            }
        }
    }
}
