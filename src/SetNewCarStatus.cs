/*
 * Shows or hides a "new" label depending on whether the selected car index is listed in
 * newCarIndex. Awake registers the last-awoken instance as the static Instance and hides the
 * label. Callers use ApplyStatus whenever the selected car changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetNewCarStatus : MonoBehaviour
{
    [SerializeField] private Text newText;

    [Space]
    [Tooltip("Assign index number of car which are availble in array of LordarioMenuController script (CarMeshObj array)")]
    public int[] newCarIndex;

    static SetNewCarStatus _insance;
    public static SetNewCarStatus Instance
    {
        get { return _insance; }
        set { _insance = value; }
    }


    void Awake()
    {
        _insance = this;

        if (newText != null)
            newText.gameObject.SetActive(false);
    }


    //apply status to view or hide new tag
    public void ApplyStatus(int currentIndex)
    {
        // With an empty list or no label assigned, the label keeps its current state.
        if (newCarIndex.Length <= 0 || !newText)
            return;

        // A match shows the label and stops; each mismatch before it hides the label. With {2, 5}
        // and index 5, i=0 hides it and i=1 shows it. With no match, it ends up hidden.
        for (int i = 0; i < newCarIndex.Length; i++)
        {
            if (newCarIndex[i] == currentIndex)
            {
                Debug.Log(newCarIndex[i] + " " + currentIndex);
                newText.gameObject.SetActive(true);
                return;
            }
            else
            {
                if(newCarIndex[i] != currentIndex)
                {
                    Debug.Log(newCarIndex[i] + " " + currentIndex);
                    newText.gameObject.SetActive(false);
                }
            }
        }
    }
}
