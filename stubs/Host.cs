// Stand-in for the Unity engine's player loop: the host calls RunFrame or RunUntilIdle to run the
// scene's scripts as the engine does (Start before a script's first frame, Update, coroutines, MEC,
// LateUpdate), Tap to send a player's tap to an object, and Quit at the end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        // The packages installed on the Android device stand-in.
        public static readonly HashSet<string> InstalledPackages = new HashSet<string>();

        // Builds the scene at a build index after SceneManager.LoadScene has ended the old one.
        public static Action<int> SceneLoaded;

        public static bool HasQuit { get; private set; }

        // Calls a script's message (Awake, Start, Update...) as the engine does: any visibility,
        // and an exception is logged, not passed on.
        internal static void Send(Component component, string message)
        {
            for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    Run(() => method.Invoke(component, null));
                    return;
                }
            }
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
        }

        // Runs the coroutine to its first yield at once; RunFrame resumes it.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            bool more = false;
            Run(() => more = coroutine.routine.MoveNext());
            if (!more)
                End(coroutine);
        }

        internal static void End(Coroutine coroutine)
        {
            coroutine.done = true;
            coroutines.Remove(coroutine);
        }

        // A yielded Coroutine waits until it ends, a WWW until it is done, anything else a frame.
        static bool Waiting(Coroutine coroutine) =>
            coroutine.routine.Current is Coroutine inner ? !inner.done : coroutine.routine.Current is WWW www && !www.isDone;

        static List<MonoBehaviour> Scripts() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        public static void RunFrame()
        {
            foreach (var script in Scripts().Where(b => !b.started))
            {
                script.started = true;
                if (script)
                    Send(script, "Start");
            }
            foreach (var script in Scripts())
                if (script) Send(script, "Update");
            // A coroutine ends with its script, or when the script's object is switched off.
            foreach (var coroutine in coroutines.ToList())
                if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy)
                    End(coroutine);
                else if (!coroutine.done && !Waiting(coroutine))
                    Step(coroutine);
            MEC.Timing.Update();
            foreach (var script in Scripts())
                if (script) Send(script, "LateUpdate");
            Time.time += Time.deltaTime;
        }

        public static bool Pending =>
            coroutines.Count > 0 || MEC.Timing.running.Count > 0 || Scripts().Any(b => !b.started || b is iTween);

        // Runs frames until nothing is pending (a bounded number); a frame that waits for a
        // download gives it a millisecond of real time.
        public static void RunUntilIdle()
        {
            for (int frame = 0; Pending && frame < 36000; frame++)
            {
                RunFrame();
                if (coroutines.Any(c => c.routine.Current is WWW www && !www.isDone))
                    Thread.Sleep(1);
            }
        }

        // A player's tap: each enabled click handler of an active object gets it.
        public static void Tap(GameObject target)
        {
            if (!target.activeInHierarchy)
            {
                Debug.Log(target.name + " is not active");
                return;
            }
            foreach (var handler in target.components.OfType<IPointerClickHandler>().ToList())
                if (((Behaviour)handler).enabled)
                    Run(() => handler.OnPointerClick(new PointerEventData()));
        }

        internal static void Quit()
        {
            foreach (var script in Scripts())
                Send(script, "OnApplicationQuit");
            HasQuit = true;
        }

        // A new launch of the app: no objects, coroutines or ad state from the one before.
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToList())
                Object.Destroy(go);
            coroutines.Clear();
            MEC.Timing.running.Clear();
            InstalledPackages.Clear();
            SceneLoaded = null;
            HasQuit = false;
            Time.time = 0;
            Time.timeScale = 1;
            GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
            Advertisements.Advertisement.gameId = null;
        }
    }
}
