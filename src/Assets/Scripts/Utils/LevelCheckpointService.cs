/*
 * Keeps the current checkpoint and restores level state to it. SetCheckpoint stores the
 * checkpoint, forgets earlier restore candidates, and raises the save callbacks. In OnlyBob mode,
 * items report themselves through AddItemToRestoredList, and RestoreToCheckpoint restores just
 * those. In All mode it raises onRestore for every subscriber.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelCheckpointService : MonoBehaviour
{
    public enum RestoreType
    {
        All,        // every item goes back to its state at the checkpoint
        OnlyBob     // Bob goes back; only the items that took part in his death are restored
    }

    private static LevelCheckpointService instance;

    public static LevelCheckpointService Instance
    {
        // Makes a new service object when none exists yet.
        get
        {
            if (instance == null)
                instance = new GameObject("LevelCheckpointService").AddComponent<LevelCheckpointService>();
            return instance;
        }
    }

    public RestoreType restoreType = RestoreType.OnlyBob;

    public Action onSave;
    public Action onRestore;

    private ItemCheckpoint checkpoint;
    private List<ICheckpoint> restoredItems = new List<ICheckpoint>();

    void Awake()
    {
        // An instance already created by the getter is kept; this one does not replace it.
        if (instance == null) instance = this;
    }

    public void SetCheckpoint(ItemCheckpoint checkpoint)
    {
        this.checkpoint = checkpoint;
        // Items listed for an earlier checkpoint would restore to states saved before this one, so
        // the list starts empty.
        restoredItems.Clear();
        if (onSave != null) onSave();
        if (checkpoint != null) checkpoint.CallOnSaveEvents();
    }

    public void AddItemToRestoredList(ICheckpoint item)
    {
        // Each item is listed once, however many times it reports.
        if (!restoredItems.Contains(item)) restoredItems.Add(item);
    }

    public void RestoreToCheckpoint()
    {
        if (restoreType == RestoreType.All)
        {
            if (onRestore != null) onRestore();
        }
        else
        {
            // Only items reported since the last SetCheckpoint or restore come back. Everything
            // else keeps its current state.
            foreach (var item in restoredItems) item.CheckpointRestore();
        }
        // The list is emptied after each restore, so items must report again before the next
        // restore.
        restoredItems.Clear();
        if (checkpoint != null) checkpoint.CallOnRestoreEvents();
    }
}
