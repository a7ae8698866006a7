/*
 * Shows and persists the player's choice of car control scheme: accelerometer, buttons or steering
 * wheel. Start saves the selection panel's resting position, slides the panel away and applies the
 * stored choice. LateUpdate keeps looking for a CarController and reapplies the choice once one is
 * found. The Select handlers update the highlighted UI, toggle the panel, set the car's
 * ControlType and save the choice under "carControllerState". UiAccelerate and UiBrakes feed pedal
 * input into static flags that other classes read.
 */
using UnityEngine;
using UnityEngine.UI;

public class Contoller : MonoBehaviour
{
    

    #region Varibles

    [System.Serializable]
    public class ClsUi
    {
        public ClsPanels Panels;
        public ClsButtons Buttons;
        public ClsImages Images;
    }

    [System.Serializable]
    public class ClsPanels
    {
        public GameObject ControlSelection;
        [Header("Control Panels")]
        public GameObject ControlsAcclerometer;
        public GameObject ControlsButtons;
        public GameObject ControlsSteering;
    }

    [System.Serializable]
    public class ClsButtons
    {
        public CanvasGroup Accelerometer;
        public CanvasGroup Buttons;
        public CanvasGroup SteeringWheel;
    }

    [System.Serializable]
    public class ClsImages
    {
        public GameObject ShowControlSelection;
        public GameObject HideControlSelection;
    }

    public ClsUi Ui;

    /// <summary>
    /// Only index 2 is used here, as the open position of the selection panel, so the array needs
    /// at least three entries.
    /// </summary>
    public Vector3[] originalPositions;

    public float pauseTimer = 3f;
    private bool isPaused = true;

    //Turn On Brakes
    public static bool IsBrakesOn;

    CarController carControllerScript;
    ControlTypes controlTypes;
    public Vector3 TargetControlsPosition;
    public Text pauseTimerText;
    private float pauseTime;

    //Control Selection Panel
    private bool isControlSelectionOn;
    #endregion

    #region Functions 

    //Main Functions Callers
    private void Start()
    {
        // Captures the panel's position as laid out in the scene before InitController tweens it
        // away, so ShowControlSelectionPnl can bring it back.
        originalPositions[2] = Ui.Panels.ControlSelection.transform.localPosition;

        InitController();

        pauseTime = pauseTimer;

        if (pauseTimerText != null)
            pauseTimerText.gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        // Runs every frame until a CarController exists, so a car spawned after Start still
        // receives the saved control type.
        if(carControllerScript == null)
        {
            carControllerScript = FindObjectOfType<CarController>();
            SetControllerState();
        }
    }

    //Sets the car controllers
    private void SetControllerState()
    {
        if (!PlayerPrefs.HasKey("carControllerState"))
        {
            controlTypes = ControlTypes.Accelerometer;
        }
        else
        {
            // A saved value other than 0, 1 or 2 leaves controlTypes unchanged. The Select
            // handlers save the enum's int cast, so reading it back matches only if ControlTypes
            // numbers its members 0, 1 and 2 in this order.
            switch (PlayerPrefs.GetInt("carControllerState"))
            {
                case 0:
                    controlTypes = ControlTypes.Accelerometer;
                    break;

                case 1:
                    controlTypes = ControlTypes.Buttons;
                    break;

                case 2:
                    controlTypes = ControlTypes.Steering;
                    break;

            }
        }

        UiChangeControls(controlTypes);
        if (carControllerScript != null)
            carControllerScript.ControlType = controlTypes;
    }

    public void UiAccelerate(bool isOn)
    {
        AccelerationIndicator.Static.isAccelerationPressed = isOn;
        if (!isOn)
        {
            // Runs once per release, not per frame. At 60 fps, deltaTime is about 0.0167, so
            // isDoubleSpeed drops by about 0.0042.
            CarController.isDoubleSpeed -= Time.deltaTime /4f;
            AccelerationIndicator.isAccelerating = false;
        }
    }

    public void UiBrakes(bool isOn)
    {

        // Brakes engage only above a speed of 2.01. A press at lower speed, or any release, clears
        // the flag.
        if(isOn && CarController.actualSpeed > 2.01f)
        {
            IsBrakesOn = true;
        }
        else
        {
            IsBrakesOn = false;
        }
    }

    private void ShowControlSelectionPnl()
    {
        // The flag starts false, so the first call opens the panel, matching InitController having
        // moved it away.
        isControlSelectionOn = !isControlSelectionOn;

        // Both icons are cleared first so exactly one of show or hide is active after the toggle.
        Ui.Images.ShowControlSelection.SetActive(false);
        Ui.Images.HideControlSelection.SetActive(false);

        if (isControlSelectionOn)
        {
            iTween.MoveTo(Ui.Panels.ControlSelection, iTween.Hash("position", originalPositions[2], "time", .5f, "easetype", iTween.EaseType.easeInOutBounce, "islocal", true));
            Ui.Images.HideControlSelection.SetActive(true);
        }
        else
        {
            iTween.MoveTo(Ui.Panels.ControlSelection, iTween.Hash("position", TargetControlsPosition, "time", .5f, "easetype", iTween.EaseType.easeInOutBounce, "islocal", true));
            Ui.Images.ShowControlSelection.SetActive(true);
        }
    }

    private void UiChangeControls(ControlTypes controlsType)
    {
        // Resets every panel to hidden and every button to half alpha, then lights up only the
        // chosen scheme.
        Ui.Panels.ControlsAcclerometer.SetActive(false);
        Ui.Panels.ControlsButtons.SetActive(false);
        Ui.Panels.ControlsSteering.SetActive(false);

        Ui.Buttons.Accelerometer.alpha = .5f;
        Ui.Buttons.Buttons.alpha = .5f;
        Ui.Buttons.SteeringWheel.alpha = .5f;

        if (controlsType == ControlTypes.Accelerometer)
        {
            Ui.Panels.ControlsAcclerometer.SetActive(true);
            Ui.Buttons.Accelerometer.alpha = 1;
        }
        else if (controlsType == ControlTypes.Buttons)
        {
            Ui.Panels.ControlsButtons.SetActive(true);
            Ui.Buttons.Buttons.alpha = 1;
        }
        else if (controlsType == ControlTypes.Steering)
        {
            Ui.Panels.ControlsSteering.SetActive(true);
            Ui.Buttons.SteeringWheel.alpha = 1;
        }
    }


    #endregion

    #region Init

    private void InitController()
    {
        // The same tween as the closing branch of ShowControlSelectionPnl, leaving the panel
        // hidden and the flag consistent at false.
        iTween.MoveTo(Ui.Panels.ControlSelection, iTween.Hash("position", TargetControlsPosition, "time", .5f, "easetype", iTween.EaseType.easeInOutBounce, "islocal", true));
        Ui.Images.ShowControlSelection.SetActive(true);

        SetControllerState();
        
    }
    #endregion

    #region Event Handlers 

    public void SelectAccelerometerControl()
    {
        UiChangeControls(ControlTypes.Accelerometer);
        ShowControlSelectionPnl();

        // Sets the car directly as well as through PlayerPrefs, so the change applies without
        // waiting for SetControllerState.
        carControllerScript.ControlType = ControlTypes.Accelerometer;

        PlayerPrefs.SetInt("carControllerState", (int)ControlTypes.Accelerometer);
    }

    public void SelectButtonControl()
    {
        UiChangeControls(ControlTypes.Buttons);
        ShowControlSelectionPnl();

        carControllerScript.ControlType = ControlTypes.Buttons;

        PlayerPrefs.SetInt("carControllerState", (int)ControlTypes.Buttons);
    }

    public void SelectSteerControl()
    {
        UiChangeControls(ControlTypes.Steering);
        ShowControlSelectionPnl();

        carControllerScript.ControlType = ControlTypes.Steering;

        PlayerPrefs.SetInt("carControllerState", (int)ControlTypes.Steering);
    }

    public void ShowController()
    {
        ShowControlSelectionPnl();
    }
    #endregion

    #region Delays 

    private void PauseDelay()
    {
        // Freezes every time-scaled update and tween until timeScale is set back above zero.
        Time.timeScale = 0f;
    }

    #endregion
}
