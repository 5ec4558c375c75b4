/*
 * Marks a scene or spawned object as a robot part and rolls its damage state. RobotManager assigns
 * PartID, RobotID and OriginalMaterial at runtime, and CheckforStatus picks a random state and
 * swaps in the matching material.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[Serializable]
public class RobotParts : MonoBehaviour
{
    #region Definitions
    [HideInInspector]
    public int PartID;
    [HideInInspector]
    public int RobotID;
    #endregion

    #region Materials&Enums
    public Parts PartType;
    [HideInInspector]
    public Material OriginalMaterial;
    public PartState State;
    [HideInInspector]
    public Button PartButton;
    #endregion

    RobotManager RM;

    void Start()
    {
        RM = GameObject.FindGameObjectWithTag("RM").GetComponent<RobotManager>();
    }

    public int CheckforStatus(Material damaged, Material repairable)
    {
        // Integer Range excludes 3, so val is 0, 1 or 2. It is returned unchanged because
        // RobotManager switches on the same numbers. Intact leaves the current material.
        int val = UnityEngine.Random.Range(0, 3);
        switch (val)
        {
            case 0:
                State = PartState.Intact;
                break;
            case 1:
                State = PartState.NeedsReplacement;
                GetComponent<MeshRenderer>().material = damaged;
                break;
            case 2:
                State = PartState.Damaged;
                GetComponent<MeshRenderer>().material = repairable;
                break;
        }

        return val;
    }
}
