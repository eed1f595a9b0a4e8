// Stand-in for the Unity engine's Object: name, Unity's "destroyed equals null", Instantiate as a
// deep copy of the hierarchy, Destroy at the end of the frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go)
            {
                return (T)(Object)CopyHierarchy(go, null);
            }
            var component = original as Component;
            GameObject copy = CopyHierarchy(component.gameObject, null);
            return (T)(Object)copy.GetComponent(component.GetType());
        }

        static GameObject CopyHierarchy(GameObject source, Transform parent)
        {
            var copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            copy.tag = source.tag;
            copy.components.Clear();
            foreach (Component c in source.components)
            {
                // MemberwiseClone leaves references to other objects and lists pointing at the
                // original's; Unity's Instantiate duplicates serialized lists and points
                // references inside the copied hierarchy at the copies.
                var clone = (Component)c.ShallowCopy();
                clone.gameObject = copy;
                clone.destroyed = false;
                if (clone is Behaviour b)
                {
                    b.awoken = false;
                    b.started = false;
                    b.routines = new List<Coroutine>();
                }
                if (clone is Transform t)
                {
                    t.children = new List<Transform>();
                    t.parentTransform = null;
                    copy.transform = t;
                }
                copy.components.Add(clone);
            }
            copy.transform.parent = parent;
            foreach (Transform child in source.transform.children)
            {
                CopyHierarchy(child.gameObject, copy.transform);
            }
            return copy;
        }

        public static void Destroy(Object o)
        {
            if (o)
            {
                Engine.pendingDestroy.Add(o);
            }
        }

        public static void DontDestroyOnLoad(Object o)
        {
            // No scene loads here, so every object already lives as long as the program.
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class SerializeField : System.Attribute
    {
    }
}
