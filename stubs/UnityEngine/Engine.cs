// Stand-in for the Unity engine's player loop: the host calls Frame once a frame. Awake, OnEnable
// and Start run before a behaviour's first Update, then Update, coroutines and pending destroys.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Set by Application.Quit: the host's loop ends.</summary>
        public static bool quit;

        /// <summary>Takes a scene object and its children out of the scene, as a prefab asset.</summary>
        public static GameObject ToPrefab(GameObject go)
        {
            go.inScene = false;
            scene.Remove(go);
            foreach (Transform child in go.transform.children)
            {
                ToPrefab(child.gameObject);
            }
            return go;
        }

        /// <summary>The live scene objects, in creation order.</summary>
        public static List<GameObject> SceneObjects()
        {
            return scene.FindAll(go => go.inScene && !go.destroyed);
        }

        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            List<Behaviour> behaviours = Behaviours();
            foreach (Behaviour b in behaviours)
            {
                // Awake and OnEnable wait for the next Frame here, while Unity runs them inside
                // AddComponent or Instantiate for an active object.
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                    if (b.enabled)
                    {
                        // OnEnable is sent only here, once, after Awake; later changes to enabled
                        // send nothing, unlike Unity, which sends OnEnable or OnDisable on each
                        // change.
                        Send(b, "OnEnable");
                    }
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.enabled && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.enabled && b.started && !b.destroyed)
                {
                    Send(b, "Update");
                }
            }
            foreach (Behaviour b in Behaviours())
            {
                foreach (Coroutine routine in b.routines.ToArray())
                {
                    if (b.destroyed)
                    {
                        break;
                    }
                    bool running;
                    try
                    {
                        running = routine.Step();
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.ToString());
                        running = false;
                    }
                    if (!running)
                    {
                        b.routines.Remove(routine);
                    }
                }
            }
            DestroyPending();
            Input.EndFrame();
        }

        static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in SceneObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b)
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        static void DestroyPending()
        {
            Object[] pending = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in pending)
            {
                if (o is GameObject go)
                {
                    DestroyGameObject(go);
                }
                else if (o is Component c && !c.destroyed)
                {
                    c.gameObject.components.Remove(c);
                    if (c is Behaviour b)
                    {
                        Send(b, "OnDestroy");
                    }
                    c.destroyed = true;
                }
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyGameObject(child.gameObject);
            }
            foreach (Component c in go.components)
            {
                // Only OnDestroy is sent; Unity sends OnDisable first to an enabled behaviour.
                if (c is Behaviour b && b.awoken)
                {
                    Send(b, "OnDestroy");
                }
                c.destroyed = true;
            }
            go.transform.parent = null;
            go.destroyed = true;
            scene.Remove(go);
        }

        internal static void Quit()
        {
            foreach (Behaviour b in Behaviours())
            {
                Send(b, "OnApplicationQuit");
            }
            quit = true;
        }

        /// <summary>Ends the scene and clears what the engine keeps, for a new one.</summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects())
            {
                if (go.transform.parent == null)
                {
                    DestroyGameObject(go);
                }
            }
            scene.Clear();
            pendingDestroy.Clear();
            quit = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
        }

        /// <summary>Calls a message by name, private ones too; an exception is logged and the frame goes on.</summary>
        internal static void Send(Behaviour b, string message)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException.ToString());
            }
        }
    }

    public sealed class Coroutine
    {
        readonly System.Collections.IEnumerator routine;
        object current;

        internal Coroutine(System.Collections.IEnumerator routine)
        {
            this.routine = routine;
        }

        /// <summary>Resumes the routine when what it waits on allows; false once it has ended.</summary>
        internal bool Step()
        {
            if (current is WaitForSeconds wait && Time.time < wait.resumeAt)
            {
                return true;
            }
            if (current is CustomYieldInstruction instruction && instruction.keepWaiting)
            {
                return true;
            }
            if (!routine.MoveNext())
            {
                return false;
            }
            current = routine.Current;
            if (current is WaitForSeconds next)
            {
                next.resumeAt = Time.time + next.seconds;
            }
            return true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float resumeAt;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
}
