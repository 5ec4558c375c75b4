/*
 * Publishes the most recently awoken instance statically and counts levels from 1, one per
 * completed task.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public int CurrentLevel = 1;

    void Awake()
    {
        Instance = this;
    }

    public void TaskComplete()
    {
        CurrentLevel++;
    }
}
