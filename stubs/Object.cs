// Stand-in for Unity's UnityEngine.Object, ScriptableObject, Resources and the attributes the scripts use.
// It does the plain work the scripts rely on; it is not Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;
        private readonly int _instanceId = ++_nextInstanceId;
        private string _name;
        internal bool Destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public int GetInstanceID() => _instanceId;

        public override string ToString() => name;

        public override int GetHashCode() => _instanceId;

        public override bool Equals(object other) => other is Object otherObject ? this == otherObject : other == null && Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.Destroyed;
            bool bNull = b is null || b.Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public static void Destroy(Object obj) => StandIn.DestroyAtEndOfFrame(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            // The stand-in loads no scenes, so every object outlives the scene it was made in.
        }

        public static GameObject Instantiate(GameObject original) => StandIn.Copy(original, null, true);

        public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace) =>
            StandIn.Copy(original, parent, instantiateInWorldSpace);

        public static T FindObjectOfType<T>() where T : Object =>
            StandIn.SceneObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.Components).OfType<T>().FirstOrDefault();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            instance.name = typeof(T).Name;
            SerializedData.Fill(instance);
            return instance;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();

        /// <summary>
        /// Only assets put into Registered under the exact path are found, unlike Unity, which
        /// loads assets from the project's Resources folders; a missing path or a wrong type gives
        /// null in both.
        /// </summary>
        public static T Load<T>(string path) where T : Object => Registered.TryGetValue(path, out var asset) ? asset as T : null;
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// The min and max are dropped here, while Unity's RangeAttribute keeps them in its min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            RequiredComponent = requiredComponent;
        }

        public Type RequiredComponent { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SharedBetweenAnimators : Attribute
    {
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAs : Attribute
    {
        /// <summary>
        /// The old name is dropped here, while Unity's FormerlySerializedAs keeps it in its oldName
        /// property.
        /// </summary>
        public FormerlySerializedAs(string oldName)
        {
        }
    }
}
