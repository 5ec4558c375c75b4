/*
 * Sets up one randomly picked robot and runs its repair session. Start chooses the robot and the
 * task count for the current level. InitializeRobot then links the robot's RobotParts to the
 * configured Robots entries, wires the Replace and Repair buttons and rolls each part's damage.
 * Replace opens a panel listing that part type from every robot, whose buttons lead to
 * GenerateObject spawning a draggable part; Repair opens the PartRepair panel. Both paths end in
 * CompleteTask, which ticks the task off and, on the last one, plays the ending and notifies the
 * GameManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class RobotManager : MonoBehaviour
{
    #region RobotVar_and_Method
    /// <summary>
    /// Inspector data for one robot. Parts is indexed by fixed slot, Head at 0 through Spine at 8,
    /// which is how CachePartFunctionality and OpenPartsPanel read it.
    /// </summary>
    [System.Serializable]
    public class Robot
    {
        public int RobotID;
        public GameObject RobotPrefab;
        public Material RobotMaterial;
        public RobotPart[] Parts;
    }

    /// <summary>
    /// Per-part configuration: the UI panel holding Intact, Replace, Repair and Image children, the
    /// target-list image, the spawnable prefab and its icon.
    /// </summary>
    [System.Serializable]
    public class RobotPart
    {
        public int PartID;
        public Parts PartType;
        public GameObject UIPanel;
        public Image TargetList;
        public GameObject PartObject;
        public Sprite PartIcon;
    }
    #endregion

    #region States
    [Header("States", order = 0)]
    public Material HighlightedState;
    public Material DamagedState;
    public Material RepairState;
    #endregion

    #region Lists
    /// <summary>
    /// Array order must follow RobotID, because DefineButtonTraits and GenerateObject index it with
    /// RobotID - 1.
    /// </summary>
    [Header("Robots", order = 1)]
    public Robot[] Robots;

    /// <summary>
    /// Filled at runtime from the chosen robot's children and later sorted by PartID.
    /// </summary>
    [Header("Robot Parts", order = 2)]
    public List<RobotParts> PartsList = new List<RobotParts>();
    #endregion

    #region UI
    [Header("UI Panels", order = 3)]
    public Transform PartsPanel;
    public GameObject PartButton;
    public Animator PartsAnim;
    public GameObject RobotHUD;
    public Image CurrentTarget;

    [Header("Tasks", order = 4)]
    public GameObject RepairPart;
    public int TotalTasks;
    public int ToDoTasks;
	public List<int> Tasks = new List<int>();
    public GameObject TaskObj;
    public Transform TaskPanel;
	public AudioSource Task_Complete;
    #endregion

    #region PrivateVariables
    /// <summary>
    /// Number of tasks handed out so far by SetPartStatus.
    /// </summary>
    private int cacheTasks;
    private LookAtCamera cam;
    #endregion

    public int currentRobot;
    bool togglePanel;
    int robotID;
	int partID;

    void Start()
    {
        cam = FindObjectOfType<LookAtCamera>();
        // Integer Range excludes the upper bound, so this picks robot 0, 1 or 2.
        currentRobot = Random.Range(0, 3);

        // Levels outside 1 to 8 keep whatever TotalTasks was set in the Inspector.
        switch (GameManager.Instance.CurrentLevel)
        {
            case 1:
                TotalTasks = 1;
                break;
            case 2:
                TotalTasks = 3;
                break;
            case 3:
                TotalTasks = 4;
                break;
            case 4:
                TotalTasks = 4;
                break;
            case 5:
                TotalTasks = 5;
                break;
            case 6:
                TotalTasks = 6;
                break;
            case 7:
                TotalTasks = 7;
                break;
            case 8:
                TotalTasks = 8;
                break;
        }

        for (int i = 0; i < Robots.Length; i++)
        {
            if (i == currentRobot)
            {
                Robots[i].RobotPrefab.SetActive(true);
            }
            else
            {
                Robots[i].RobotPrefab.SetActive(false);
            }
        }
        InitializeRobot();
    }

    public void HideRepairtask()
    {
        RepairPart.SetActive(false);
    }

    /// <summary>
    /// index is a slot in the current robot's Parts array, not a PartID.
    /// </summary>
    public void SetCurrentTarget(int index)
    {
        CurrentTarget.sprite = Robots[currentRobot].Parts[index].PartIcon;
    }

    public void SetPartStatus()
    {
        // Rolls a random state for each part in PartsList order and turns the first TotalTasks
        // non-intact parts into tasks. Once the cap is hit the loop stops, so later parts are
        // never rolled and keep their material. For example, with TotalTasks 2 and rolls 0, 1, 2,
        // the first part shows Intact, the second becomes a Replace task, the third a Repair task,
        // and then the loop breaks. Fewer tasks than TotalTasks result when too many parts roll
        // intact.
        for (int i = 0; i < PartsList.Count; i++)
        {
            int currentState = PartsList[i].CheckforStatus(DamagedState, RepairState);
            switch (currentState)
            {
                case 0:
                    PartStatusInputs(PartsList[i].PartID, 0);
                    break;
                case 1:
                    PartStatusInputs(PartsList[i].PartID, 1);
                    if (cacheTasks != TotalTasks)
                    {
                        Tasks.Add(PartsList[i].PartID);
                        AddToTaskList(PartsList[i].PartID, true);
                        cacheTasks++;
                    }
                    break;
                case 2:
                    PartStatusInputs(PartsList[i].PartID, 2);
                    if (cacheTasks != TotalTasks)
                    {
                        Tasks.Add(PartsList[i].PartID);
                        AddToTaskList(PartsList[i].PartID, false);
                        cacheTasks++;
                    }
                    break;
            }
            if (cacheTasks == TotalTasks)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Finds the finished part type on the current robot and ticks its entry in the task list,
    /// located by the name AddToTaskList gave it. It then restores the scene part's original
    /// material and sets its UI panel back to Intact, with Replace and Repair no longer clickable.
    /// </summary>
    public void CompleteTask(Parts partID)
    {
        for (int i = 0; i < Robots[currentRobot].Parts.Length; i++)
        {
            if (partID == Robots[currentRobot].Parts[i].PartType)
            {
                TaskPanel.FindChild(Robots[currentRobot].Parts[i].PartType.ToString()).gameObject.transform.FindChild("Check").GetComponent<UnityEngine.UI.Image>().enabled = true;

                for (int j = 0; j < PartsList.Count; j++)
                {
                    if (partID == PartsList[j].PartType)
                    {
                        PartsList[j].gameObject.GetComponent<MeshRenderer>().material = PartsList[j].OriginalMaterial;
                        Robots[currentRobot].Parts[i].UIPanel.gameObject.transform.FindChild("Intact").GetComponent<Image>().enabled = true;
                        Robots[currentRobot].Parts[j].UIPanel.gameObject.transform.FindChild("Repair").GetComponent<Image>().enabled = false;
                        Robots[currentRobot].Parts[j].UIPanel.gameObject.transform.FindChild("Repair").GetComponent<Image>().raycastTarget = false;
                        Robots[currentRobot].Parts[i].UIPanel.gameObject.transform.FindChild("Replace").GetComponent<Image>().enabled = false;
                        Robots[currentRobot].Parts[i].UIPanel.gameObject.transform.FindChild("Replace").GetComponent<Image>().raycastTarget = false;
                    }
                }
            }
        }

        if (ToDoTasks!=1)
        {
            ToDoTasks--;
			Task_Complete.Play();
        }
        else
        {
			Task_Complete.Play();
            StartCoroutine(EndTasks());
        }
    }

    /// <summary>
    /// Ending sequence: stop camera target changes and hide the HUD, start the robot's Animator
    /// after one second, and notify the GameManager two seconds after that.
    /// </summary>
    IEnumerator EndTasks()
    {
        cam.EndTargetChange();
        RobotHUD.SetActive(false);
        yield return new WaitForSeconds(1);
        Robots[currentRobot].RobotPrefab.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(2);
        GameManager.Instance.TaskComplete();
    }

    /// <summary>
    /// Spawns a task line in TaskPanel. A partID from 1 to 9 selects the name; any other value
    /// leaves the clone's default name and text.
    /// </summary>
    private void AddToTaskList(int partID, bool state)
    {
        GameObject go = Instantiate(TaskObj, TaskPanel.transform.position, TaskPanel.transform.rotation);
        go.transform.SetParent(TaskPanel);
        go.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
        switch (partID)
        {
            case 1:
                setTaskText(go, "Head", state);
                break;
            case 2:
                setTaskText(go, "Chest", state);
                break;
            case 3:
                setTaskText(go, "RightArm", state);
                break;
            case 4:
                setTaskText(go, "LeftArm", state);
                break;
            case 5:
                setTaskText(go, "RightThigh", state);
                break;
            case 6:
                setTaskText(go, "LeftThigh", state);
                break;
            case 7:
                setTaskText(go, "RightLeg", state);
                break;
            case 8:
                setTaskText(go, "LeftLeg", state);
                break;
            case 9:
                setTaskText(go, "Spine", state);
                break;
        }
    }

    void setTaskText(GameObject obj, string part, bool state)
    {
        // The object name must match the Parts value's ToString, because CompleteTask finds the
        // entry by that name.
        obj.name = part;
        if (state)
        {
            obj.GetComponentInChildren<Text>().text = "REPLACE ROBOT'S " + part;
        }
        else
        {
            obj.GetComponentInChildren<Text>().text = "REPAIR ROBOT'S " + part;
        }
    }

    /// <summary>
    /// index is a PartID, and state uses the values returned by RobotParts.CheckforStatus: 0 shows
    /// Intact, 1 shows the Replace icon and 2 shows the Repair icon. Setting raycastTarget lets the
    /// shown icon receive clicks.
    /// </summary>
    void PartStatusInputs(int index, int state)
    {
        for (int i = 0; i < Robots[currentRobot].Parts.Length; i++)
        {
            if (index == Robots[currentRobot].Parts[i].PartID)
            {
                switch (state)
                {
                    case 0:
                        Robots[currentRobot].Parts[i].UIPanel.gameObject.transform.FindChild("Intact").GetComponent<Image>().enabled = true;
                        break;
                    case 1:
                        Robots[currentRobot].Parts[i].UIPanel.gameObject.transform.FindChild("Intact").GetComponent<Image>().enabled = false;
                        Robots[currentRobot].Parts[i].UIPanel.gameObject.transform.FindChild("Replace").GetComponent<Image>().enabled = true;
                        Robots[currentRobot].Parts[i].UIPanel.gameObject.transform.FindChild("Replace").GetComponent<Image>().raycastTarget = true;
                        break;
                    case 2:
                        Robots[currentRobot].Parts[i].UIPanel.gameObject.transform.FindChild("Intact").GetComponent<Image>().enabled = false;
                        Robots[currentRobot].Parts[i].UIPanel.gameObject.transform.FindChild("Repair").GetComponent<Image>().enabled = true;
                        Robots[currentRobot].Parts[i].UIPanel.gameObject.transform.FindChild("Repair").GetComponent<Image>().raycastTarget = true;
                        break;
                }
            }
        }
    }

    void InitializeTask(int ID)
    {

    }

    void InitializeRobot()
    {
        // Icons are copied by loop index i, so the i-th RobotParts child is paired with Parts[i].
        // PartIDs, by contrast, are looked up by part type in CachePartFunctionality.
        RobotParts[] robotParts = Robots[currentRobot].RobotPrefab.GetComponentsInChildren<RobotParts>();
        for (int i = 0; i < robotParts.Length; i++)
        {
            PartsList.Add(robotParts[i]);
            // Stamps the robot's RobotID onto each part so ObjectDrag can compare it with a
            // spawned replacement.
            PartsList[i].RobotID = Robots[currentRobot].RobotID;
            PartsList[i].OriginalMaterial = Robots[currentRobot].RobotMaterial;
            Robots[currentRobot].Parts[i].UIPanel.transform.FindChild("Image").GetComponent<Image>().sprite = Robots[currentRobot].Parts[i].PartIcon;
            Robots[currentRobot].Parts[i].TargetList.sprite = Robots[currentRobot].Parts[i].PartIcon;
            switch (PartsList[i].PartType)
            {
                case Parts.Head:
                    CachePartFunctionality(i, 0, Parts.Head);
                    break;
                case Parts.Chest:
                    CachePartFunctionality(i, 1, Parts.Chest);
                    break;
                case Parts.RightArm:
                    CachePartFunctionality(i, 2, Parts.RightArm);
                    break;
                case Parts.LeftArm:
                    CachePartFunctionality(i, 3, Parts.LeftArm);
                    break;
                case Parts.RightThigh:
                    CachePartFunctionality(i, 4, Parts.RightThigh);
                    break;
                case Parts.LeftThigh:
                    CachePartFunctionality(i, 5, Parts.LeftThigh);
                    break;
                case Parts.RightLeg:
                    CachePartFunctionality(i, 6, Parts.RightLeg);
                    break;
                case Parts.LeftLeg:
                    CachePartFunctionality(i, 7, Parts.LeftLeg);
                    break;
                case Parts.Spine:
                    CachePartFunctionality(i, 8, Parts.Spine);
                    break;
            }
        }

        // Sorting by PartID makes SetPartStatus roll parts in PartID order rather than hierarchy
        // order.
        PartsList = PartsList.OrderBy(x => x.GetComponent<RobotParts>().PartID).ToList();
        for (int i = 0; i < Robots[currentRobot].Parts.Length; i++)
        {
            cam.CacheTargets(Robots[currentRobot].Parts[i].UIPanel.transform);
        }

        cam.ForceChangeTarget(0);
        SetPartStatus();
        ToDoTasks = Tasks.Count;
    }

    /// <summary>
    /// loopIndex points into PartsList, and partIndex is the fixed slot in the robot's Parts array.
    /// The listeners capture Type, so each panel's Replace button opens the parts panel for that
    /// type and its Repair button opens the repair task.
    /// </summary>
    void CachePartFunctionality(int loopIndex, int partIndex, Parts Type)
    {
        PartsList[loopIndex].PartID = Robots[currentRobot].Parts[partIndex].PartID;
        Robots[currentRobot].Parts[partIndex].UIPanel.gameObject.transform.FindChild("Replace").GetComponentInChildren<Button>().onClick.AddListener(() => OpenPartsPanel(Type));
        Robots[currentRobot].Parts[partIndex].UIPanel.gameObject.transform.FindChild("Repair").GetComponentInChildren<Button>().onClick.AddListener(() => DefineRepairTask(Type));
    }

    #region PartsPanel

    /// <summary>
    /// Clears the old buttons, then adds one per robot offering the same part slot, so the player
    /// chooses among every robot's version of that part.
    /// </summary>
    public void OpenPartsPanel(Parts Type)
    {
        PartsAnim.SetTrigger("PanelOpen");
        foreach (Transform item in PartsPanel)
        {
            Destroy(item.gameObject);
        }

        for (int i = 0; i < Robots.Length; i++)
        {
            GameObject go = Instantiate(PartButton, PartsPanel.transform.position, PartsPanel.transform.rotation);
            go.transform.SetParent(PartsPanel);
            go.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
            switch (Type)
            {
                case Parts.Head:
                    DefineButtonTraits(Robots[i].RobotID, 0, go);
                    break;
                case Parts.Chest:
                    DefineButtonTraits(Robots[i].RobotID, 1, go);
                    break;
                case Parts.RightArm:
                    DefineButtonTraits(Robots[i].RobotID, 2, go);
                    break;
                case Parts.LeftArm:
                    DefineButtonTraits(Robots[i].RobotID, 3, go);
                    break;
                case Parts.RightThigh:
                    DefineButtonTraits(Robots[i].RobotID, 4, go);
                    break;
                case Parts.LeftThigh:
                    DefineButtonTraits(Robots[i].RobotID, 5, go);
                    break;
                case Parts.RightLeg:
                    DefineButtonTraits(Robots[i].RobotID, 6, go);
                    break;
                case Parts.LeftLeg:
                    DefineButtonTraits(Robots[i].RobotID, 7, go);
                    break;
                case Parts.Spine:
                    DefineButtonTraits(Robots[i].RobotID, 8, go);
                    break;
            }
        }
    }

    /// <summary>
    /// robot_index is a RobotID, so it is shifted down by one to index Robots. The results are
    /// cached in robotID and partID before being handed to the button's PartButton.
    /// </summary>
    void DefineButtonTraits(int robot_index, int part_index, GameObject button)
    {
        robotID = robot_index;
        button.name = Robots[robot_index - 1].Parts[part_index].PartType.ToString();
        partID = Robots[robot_index - 1].Parts[part_index].PartID;
        button.GetComponent<PartButton>().SetIcon(Robots[robot_index - 1].Parts[part_index].PartIcon);
        button.GetComponent<PartButton>().SetPrefab(robotID, partID, button.name);
    }

    public void ClosePartsPanel()
    {
        PartsAnim.SetTrigger("PanelClose");
        foreach (Transform item in PartsPanel)
        {
            Destroy(item.gameObject);
        }
    }
    #endregion


    /// <summary>
    /// Tells the repair panel which part type to report on completion, then shows it; turning it on
    /// resets its bar through OnEnable.
    /// </summary>
    void DefineRepairTask(Parts partID)
    {
        RepairPart.GetComponent<PartRepair>().Part = partID;
        RepairPart.SetActive(true);
    }

    /// <summary>
    /// Both ids are 1-based. The prefab spawns 2 units in front of the main camera under the
    /// cursor, and its RobotParts receives the ids that ObjectDrag compares on drop.
    /// </summary>
    public void GenerateObject(int robotID, int partID)
    {
        Vector3 mousePos = Input.mousePosition;
        mousePos.z = 2f;
        Vector3 objPos = Camera.main.ScreenToWorldPoint(mousePos);
        GameObject go = Instantiate(Robots[robotID - 1].Parts[partID - 1].PartObject, objPos, Quaternion.identity);
        go.GetComponent<RobotParts>().RobotID = robotID;
        go.GetComponent<RobotParts>().PartID = partID;
    }
}
