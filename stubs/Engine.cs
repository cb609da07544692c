// Stand-in for Unity's player loop: the host (example/, tests/) builds the objects, names the layers
// and runs frames; a reset destroys every object, like loading a new scene. Unity cannot be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float fixedDeltaTime = 0.02f;

        // Layer names by number, as Unity keeps them in the project's settings.
        public static readonly List<string> layerNames = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<(MonoBehaviour target, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<(MonoBehaviour owner, IEnumerator routine, string name)> coroutines = new List<(MonoBehaviour, IEnumerator, string)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static double time, fixedTime;

        public static void Frame(float deltaTime)
        {
            time += deltaTime;
            Time.time = (float)time;
            InputSystem.InputSystem.Update();

            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }

            while (fixedTime + fixedDeltaTime <= time + 1e-6)
            {
                fixedTime += fixedDeltaTime;
                // Time.time still holds the frame's time here, unlike Unity, where it returns
                // Time.fixedTime inside FixedUpdate.
                Time.deltaTime = fixedDeltaTime;
                SendAll("FixedUpdate");
                Physics.Step(fixedDeltaTime);
            }

            Time.deltaTime = deltaTime;
            SendAll("Update");

            foreach (var call in invokes.Where(call => call.due <= time + 1e-6).ToList())
            {
                invokes.Remove(call);
                if (!call.target.destroyed) Send(call.target, call.method);
            }

            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutines.Contains(coroutine)) continue;
                if (coroutine.owner.destroyed || !coroutine.routine.MoveNext()) coroutines.Remove(coroutine);
            }

            SendAll("LateUpdate");
        }

        public static void Reset()
        {
            foreach (GameObject obj in objects.Where(o => o.transform.parent == null).ToList()) Destroy(obj);
            invokes.Clear();
            coroutines.Clear();
            layerNames.Clear();
            time = fixedTime = 0;
            Time.time = 0;
            InputSystem.InputSystem.Reset();
        }

        internal static List<T> Live<T>() => objects.SelectMany(o => o.components.OfType<T>()).ToList();

        internal static void Awake(MonoBehaviour behaviour)
        {
            Send(behaviour, "Awake");
            if (behaviour.destroyed) return;
            behaviour.enabledCalled = true;
            Send(behaviour, "OnEnable");
        }

        // Children first; OnDisable goes to the behaviours that had OnEnable.
        internal static void Destroy(GameObject obj)
        {
            foreach (Transform child in obj.transform.children.ToList()) Destroy(child.gameObject);
            foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().Where(b => b.enabledCalled)) Send(behaviour, "OnDisable");
            // No OnDestroy is sent, unlike Unity, which calls it on each destroyed behaviour.
            foreach (Component component in obj.components) component.destroyed = true;
            obj.destroyed = true;
            obj.transform.parent = null;
            objects.Remove(obj);
        }

        // Runs the routine at once up to its first yield; each later step runs once a frame, after Update.
        // A routine started by name can be stopped by that name.
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name = null)
        {
            if (routine.MoveNext()) coroutines.Add((owner, routine, name));
        }

        internal static void StopCoroutine(MonoBehaviour owner, string name) => coroutines.RemoveAll(c => c.owner == owner && c.name == name);

        internal static void Invoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, time + delay));

        internal static object Send(MonoBehaviour target, string message, params object[] args)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[(type, message)] = method;
            }
            // An exception thrown by a script leaves Frame at once, unlike Unity, which logs it
            // and goes on with the other scripts.
            return method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        private static void SendAll(string message)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (!behaviour.destroyed) Send(behaviour, message);
            }
        }
    }
}
