/*
 * Lets the player drag a spawned replacement part with the mouse and drop it onto the robot. While
 * the left button is held the object follows the cursor, and trigger contact with a RobotParts
 * object decides whether the drop counts by comparing RobotID and PartID. On release, a matching
 * drop restores the target's material, reports the part type to the RobotManager tagged "RM" and
 * destroys this object. Any other drop tweens it to the OffScreen marker and destroys it a second
 * later.
 */
using UnityEngine;
using DG.Tweening;

public class ObjectDrag : MonoBehaviour
{
    #region Materials
    public Material TriggeredState;
    public Material UntriggredState;
    public Material CacheState;
    #endregion

    public Camera MainCam; 
    public Transform OffScreen;
    /// <summary>
    /// Distance in front of the camera, passed as the z of ScreenToWorldPoint so the dragged part
    /// sits this far from the lens.
    /// </summary>
    public float Z_Offset = 0.5f;

    #region Private_Var
    /// <summary>
    /// Set once a failed drop starts flying off-screen. It stops the part from following the mouse
    /// and keeps Destroy from being queued twice.
    /// </summary>
    private bool trigger;
    private bool placed;
    private RobotParts tempPart;
    private int Robot_ID;
    private int Part_ID;
	#endregion


    void Start()
    {
        #region DoTween_Initialize
        DOTween.Init();
        #endregion
        MainCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        OffScreen = GameObject.FindGameObjectWithTag("OffScreen").GetComponent<Transform>();
        Robot_ID = GetComponent<RobotParts>().RobotID;
        Part_ID = GetComponent<RobotParts>().PartID;
        // The part's own starting material, reused later to restore both this object and the
        // target part.
        CacheState = GetComponent<MeshRenderer>().material;
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            if (!trigger)
            {
                Vector3 mousePos = Input.mousePosition;
                mousePos.z = Z_Offset;
                Vector3 objPos = MainCam.ScreenToWorldPoint(mousePos);
                gameObject.transform.position = objPos;
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (!placed)
            {
                gameObject.transform.DOMove(OffScreen.position, 1f);
                if (!trigger)
                {
                    trigger = true;
                    Destroy(gameObject, 1f);
                }
            }
            else
            {
                tempPart.gameObject.GetComponent<MeshRenderer>().material = CacheState;
                GameObject.FindGameObjectWithTag("RM").GetComponent<RobotManager>().CompleteTask(tempPart.GetComponent<RobotParts>().PartType);
                Destroy(gameObject);
            }
        }
    }

    #region DeductionTrigger_State
    void OnTriggerStay(Collider col)
    {
        // Once a match is found, tempPart is no longer reassigned, so a later overlap can't
        // replace the locked target.
        if (col.gameObject.GetComponent<RobotParts>() && !placed)
        {
            tempPart = col.gameObject.GetComponent<RobotParts>();
            if (tempPart.RobotID == Robot_ID && tempPart.PartID == Part_ID)
            {
                gameObject.GetComponent<MeshRenderer>().material = TriggeredState;
                placed = true;
            }
            else if (tempPart.RobotID == Robot_ID && tempPart.PartID != Part_ID)
            {
                gameObject.GetComponent<MeshRenderer>().material = UntriggredState;
            }
            else if(tempPart.RobotID != Robot_ID && tempPart.PartID == Part_ID)
            {
                gameObject.GetComponent<MeshRenderer>().material = UntriggredState;
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        // Only leaving the remembered part clears the match; exiting any other collider leaves
        // placed as it is.
        if (col.gameObject.GetComponent<RobotParts>() == tempPart)
        {
            tempPart = null;
            GetComponent<MeshRenderer>().material = CacheState;
            placed = false;
        }
    }
	#endregion
}
