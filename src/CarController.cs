using UnityEngine;

/// <summary>
/// Saved as 0, 1 and 2 under "carControllerState".
/// </summary>
public enum ControlTypes { Accelerometer, Buttons, Steering }

public class CarController : MonoBehaviour
{
    public ControlTypes ControlType;

    public static float isDoubleSpeed;
    public static float actualSpeed;
}
