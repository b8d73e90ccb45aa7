// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour: components on game objects,
// found by class or interface, with Unity's lifecycle calls. It is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelfValue = true;
        internal bool IsAsset;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { GameObjectValue = this };
            Components.Add(transform);
            StandIn.SceneObjects.Add(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when a tag is set or searched for
        /// that is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => ActiveSelfValue;

        public bool activeInHierarchy =>
            !Destroyed && ActiveSelfValue && (transform.parent == null ? !IsAsset : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (ActiveSelfValue == value)
            {
                return;
            }

            bool wasActive = activeInHierarchy;
            ActiveSelfValue = value;
            if (!wasActive && activeInHierarchy)
            {
                StandIn.Activate(this);
            }
            else if (wasActive && !activeInHierarchy)
            {
                StandIn.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.RequiredComponent) == null)
                {
                    AddComponent(require.RequiredComponent);
                }
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            component.GameObjectValue = this;
            SerializedData.Fill(component);
            Components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
            {
                StandIn.Awaken(behaviour);
            }

            return component;
        }

        /// <summary>
        /// Private here, while Unity's GetComponent(Type) is public.
        /// </summary>
        private Component GetComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Hierarchy().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.Components.OfType<T>()).ToArray();

        /// <summary>
        /// Inactive parents are searched too. Unity's GetComponentInParent without includeInactive
        /// returns only components on active game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                T found = current.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return default;
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform child in transform.Children.ToList())
            {
                foreach (GameObject go in child.gameObject.Hierarchy())
                {
                    yield return go;
                }
            }
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            StandIn.SceneObjects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal GameObject GameObjectValue;

        public GameObject gameObject => GameObjectValue;

        public Transform transform => GameObjectValue.transform;

        public override string name
        {
            get => GameObjectValue.name;
            set => GameObjectValue.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }

                _enabled = value;
                if (this is MonoBehaviour behaviour && gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        StandIn.Enable(behaviour);
                    }
                    else
                    {
                        StandIn.Disable(behaviour);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;

        internal virtual void Tick(float unscaledDeltaTime)
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken, OnEnableCalled, Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }

            return StandIn.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        internal void Send(string message)
        {
            MethodInfo method = StandIn.FindMessage(GetType(), message);
            if (method == null)
            {
                return;
            }

            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
            }
        }
    }
}
