/*
 * Runs a hold-to-fill repair bar for one part. While FillStarted is true the slider gains 0.005
 * per frame, and otherwise it drains by the same step. Reaching 0.99 sets FillEnd, which freezes
 * the bar, and after 1.5 seconds the part is marked done on the RobotManager and the repair panel
 * is hidden.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PartRepair : MonoBehaviour
{
    public Parts Part;
    public Slider RepairBar;
    public Text Status;

    bool FillStarted;
    bool FillEnd;

    RobotManager RM;

    /// <summary>
    /// Runs each time the panel is shown, so every repair starts from an empty bar.
    /// </summary>
    void OnEnable()
    {
        RepairBar = GetComponentInChildren<Slider>();
        RM = GameObject.FindGameObjectWithTag("RM").GetComponent<RobotManager>();
        Status.text = "Start Repair !";
        RepairBar.value = 0;
        FillStarted = false;
        FillEnd = false;
    }

    void Update()
    {
        if (!FillEnd)
        {
            if (FillStarted)
            {
                // From empty, this takes about 198 frames to pass 0.99.
                RepairBar.value += 0.005f;
                Status.text = "Repair In Progress...";
                if (CheckFuelAmount())
                {
                    RepairComplete();
                }
            }
            else if (!FillStarted)
            {
                RepairBar.value -= 0.005f;
                Status.text = "Repair In Progress...";
            }
        }
    }

    public void ActivateFuelBar()
    {
        if (!FillEnd && CheckFuelAmount())
        {
            RepairComplete();
        }
        FillStarted = true;
    }

    public void DeactivateFuelBar()
    {
        if (!FillEnd && CheckFuelAmount())
        {
            RepairComplete();
        }
        FillStarted = false;
    }

    /// <summary>
    /// Also writes FillEnd, so a true result stops Update from moving the bar any further.
    /// </summary>
    bool CheckFuelAmount()
    {
        if (RepairBar.value >= 0.99f)
        {
            FillEnd = true;
            return true;
        }
        FillEnd = false;
        return false;
    }

    void RepairComplete()
    {
        Status.text = "Part Repaired";
        StartCoroutine(Complete());
    }

    IEnumerator Complete()
    {
        yield return new WaitForSeconds(1.5f);
        RM.CompleteTask(Part);
        RM.HideRepairtask();
    }
}
