using UnityEngine;

public class AccelerationIndicator : MonoBehaviour
{
    public static AccelerationIndicator Static;

    public bool isAccelerationPressed;
    public static bool isAccelerating;

    void Awake()
    {
        // The most recent Awake becomes Static.
        Static = this;
    }
}
