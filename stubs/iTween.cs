// Replacement for iTween, with only MoveTo, Hash and the easeInOutBounce ease: MoveTo moves an
// object to "position" over "time" seconds, locally when "islocal", as a component that the host's
// frame loop updates. A new MoveTo on an object stops the one it had.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInOutBounce }

    Vector3 from, to;
    float duration, elapsed;
    bool isLocal;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Destroy(target.GetComponent<iTween>());
        var tween = target.AddComponent<iTween>();
        tween.isLocal = args["islocal"] is true;
        tween.from = tween.isLocal ? target.transform.localPosition : target.transform.position;
        tween.to = (Vector3)args["position"];
        tween.duration = args["time"] is float time ? time : 1f;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        var position = elapsed >= duration ? to : from + (to - from) * EaseInOutBounce(elapsed / duration);
        if (isLocal)
            transform.localPosition = position;
        else
            transform.position = position;
        if (elapsed >= duration)
            Destroy(this);
    }

    static float EaseInOutBounce(float t) => t < .5f ? (1 - Bounce(1 - 2 * t)) * .5f : Bounce(2 * t - 1) * .5f + .5f;

    // Robert Penner's ease-out bounce.
    static float Bounce(float t)
    {
        if (t < 1 / 2.75f)
            return 7.5625f * t * t;
        if (t < 2 / 2.75f)
            return 7.5625f * (t -= 1.5f / 2.75f) * t + .75f;
        if (t < 2.5f / 2.75f)
            return 7.5625f * (t -= 2.25f / 2.75f) * t + .9375f;
        return 7.5625f * (t -= 2.625f / 2.75f) * t + .984375f;
    }
}
