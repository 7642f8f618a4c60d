// A plain stand-in for the Unity engine, not the engine: the frame loop and scene loading that the
// host (the start and the tests) drives, and the SceneManager that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        /// <summary>Called with a build index to build that scene.</summary>
        public static Action<int> builder;
        public static int scene;
        internal static int? loading;
        /// <summary>The scene's objects; prefabs stay out until instantiated.</summary>
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroying = new List<Object>();
        internal static readonly List<Routine> routines = new List<Routine>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public float wait;

            public bool Next()
            {
                if (!routine.MoveNext()) return false;
                wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
                return true;
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject root) =>
            root.transform.children.SelectMany(c => Tree(c.gameObject)).Prepend(root);

        /// <summary>Takes a built object and its children out of the scene, to be instantiated.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (var o in Tree(go)) objects.Remove(o);
            return go;
        }

        /// <summary>Destroys the scene's objects and builds the scene of that index.</summary>
        public static void Load(int index)
        {
            foreach (var o in objects) Kill(o);
            objects.Clear();
            destroying.Clear();
            routines.Clear();
            Physics2D.Reset();
            scene = index;
            loading = null;
            builder(index);
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
        }

        /// <summary>Runs frames: Start once, FixedUpdate, physics, Update, coroutines, then the
        /// destroys and the scene load that the frame asked for.</summary>
        public static void Step(int frames = 1)
        {
            for (int f = 0; f < frames; f++)
            {
                var behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
                foreach (var b in behaviours.Where(b => !b.started))
                {
                    b.started = true;
                    b.Send("Start");
                }
                foreach (var b in behaviours) b.Send("FixedUpdate");
                Physics2D.Simulate();
                foreach (var b in behaviours) b.Send("Update");
                foreach (var r in routines.ToList())
                {
                    r.wait -= FrameTime;
                    if (r.wait <= 1e-4f && !r.Next()) routines.Remove(r);
                }
                foreach (var a in objects.SelectMany(o => o.components.OfType<AudioSource>())) a.left -= FrameTime;
                foreach (var o in destroying)
                {
                    if (o is GameObject go)
                    {
                        foreach (var g in Tree(go)) Kill(g);
                        go.transform.parent?.children.Remove(go.transform);
                    }
                    else if (o is Component c) c.gameObject.components.Remove(c);
                    o.destroyed = true;
                }
                objects.RemoveAll(o => o.destroyed);
                destroying.Clear();
                routines.RemoveAll(r => !r.owner);
                Input.EndFrame();
                if (loading is int index) Load(index);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.loading = sceneBuildIndex;
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.scene };
    }
}
