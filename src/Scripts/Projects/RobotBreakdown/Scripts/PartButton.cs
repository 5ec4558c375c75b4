/*
 * Gives a robot part button pointer-down behaviour that reaches the RobotManager on the object
 * tagged "RM". Start adds a listener that closes the parts panel. SetPrefab sets the label and
 * adds a listener that generates the part, so one press runs both.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class PartButton : MonoBehaviour
{
    public Image Icon;
    public Text NameText;
    public EventTrigger trigger;
    public int RobotID;
    public int PartID;

    void Start()
    {
        trigger = GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((eventData) =>
        {
            GameObject.FindGameObjectWithTag("RM").GetComponent<RobotManager>().ClosePartsPanel();
        });
        trigger.triggers.Add(entry);
    }

    public void SetIcon(Sprite icon)
    {
        Icon.sprite = icon;
    }

    /// <summary>
    /// The listener uses the captured rID and pID, not the RobotID and PartID fields. Each call
    /// adds another entry beside any earlier ones.
    /// </summary>
    public void SetPrefab(int rID, int pID, string name)
    {
        NameText.text = name;
        trigger = GetComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((eventData) =>
        {
            GameObject.FindGameObjectWithTag("RM").GetComponent<RobotManager>().GenerateObject(rID, pID);
        });
        trigger.triggers.Add(entry);
    }
}
