// Replacement for More Effective Coroutines (MEC), with only Timing.RunCoroutine and
// Timing.WaitForSeconds: a coroutine yields the time at which it resumes, and the host's frame
// loop resumes it once that time has come.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MEC
{
    public static class Timing
    {
        internal static readonly List<IEnumerator<float>> running = new List<IEnumerator<float>>();

        // Runs the coroutine to its first yield at once.
        public static void RunCoroutine(IEnumerator<float> coroutine)
        {
            if (Step(coroutine))
                running.Add(coroutine);
        }

        public static float WaitForSeconds(float waitTime) => Time.time + waitTime;

        internal static void Update()
        {
            foreach (var coroutine in running.ToList())
                if (coroutine.Current <= Time.time && !Step(coroutine))
                    running.Remove(coroutine);
        }

        static bool Step(IEnumerator<float> coroutine)
        {
            try
            {
                return coroutine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }
}
