/*
 * Keeps targets in the order they are added. ForceChangeTarget turns this transform toward the
 * indexed target and passes the index to a RobotManager found by FindObjectOfType, until
 * EndTargetChange blocks all further changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class LookAtCamera : MonoBehaviour
{
    #region Targets
    public List<Transform> Targets = new List<Transform>();
    #endregion

    bool targetChangeEnded;

    public void CacheTargets(Transform target)
    {
        Targets.Add(target);
    }

    public void ForceChangeTarget(int index)
    {
        if (targetChangeEnded)
        {
            return;
        }
        transform.LookAt(Targets[index]);
        FindObjectOfType<RobotManager>().SetCurrentTarget(index);
    }

    public void EndTargetChange()
    {
        targetChangeEnded = true;
    }
}
