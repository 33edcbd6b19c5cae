/*
 * Raises fromMap when a StageManager exists and the current run started from the map, a restart or
 * the previous level, and notFromMap in every other case, including when there is no StageManager.
 */
using UnityEngine;
using UnityEngine.Events;

public class FromMapConditionHelper : MonoBehaviour
{
    public UnityEvent fromMap;
    public UnityEvent notFromMap;

    public void DoCondition()
    {
        // The null check comes first so IsCurrentRunFromMap never reads a missing StageManager.
        if (StageManager.GetInstance() != null && IsCurrentRunFromMap())
        {
            if (fromMap != null)
            {
                fromMap.Invoke();
            }
        }
        else
        {
            if (notFromMap != null)
            {
                notFromMap.Invoke();
            }
        }
    }

    protected bool IsCurrentRunFromMap()
    {
        var runFrom = StageManager.GetInstance().currentRunFrom;

        if (runFrom == StageManager.RunFrom.map || runFrom == StageManager.RunFrom.restart || runFrom == StageManager.RunFrom.prevLevel)
        {
            return true;
        }

        return false;
    }
}
