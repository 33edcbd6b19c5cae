/*
 * Runs one level's lifecycle and holds it as the static Instance, set in Awake. Start wakes the
 * top item lists, clears found coins, raises the start event, finishes any loading, then starts
 * StageManager and analytics. The end methods share the isLevelEnded flag, so only the first of
 * complete, timed complete or fail takes effect. Only RestatCheckpointLevel clears that flag.
 * Pause is a flag that gameplay coroutines read through WaitForSeconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class Level : MonoBehaviour
{
    public static Level Instance;

    #region Events
    public event EventHandler<LevelStartEventArgs> OnLevelStartEvent;
    public event EventHandler<LevelPauseEventArgs> OnLevelPauseEvent;
    public event EventHandler<LevelCompleteEventArgs> OnLevelCompleteEvent;
    public event EventHandler<LevelFailEventArgs> OnLevelFailEvent;
    public event EventHandler<LevelFailEventArgs> OnLevelRestartCheckpointEvent;
    public event EventHandler<LevelTimeEventArgs> OnTimeCompleteEvent;
    public event EventHandler<LevelTimeEventArgs> OnTimesUpEvent;
    public event EventHandler<LevelTimeEventArgs> OnResumeAfterTimesUpEvent;

    public Action onBobStartsDie;
    #endregion

    public LevelBonuses Bonuses = new LevelBonuses();

    public bool IsPauseLevel { get; private set; }
    private bool isLevelEnded;

    #region MainBlock
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // the top item lists hide their items until the level starts
        var lists = FindObjectsOfType<BaseItemList>();
        foreach (var list in lists)
        {
            // Only lists that no other list contains get DoAwake. For example, if list A holds
            // list B and list C stands alone, A and C are woken and B is not.
            if (!Array.Exists(lists, other => other != list && other.list != null && other.list.Contains(list)))
                list.DoAwake();
        }

        // the items don't see the last level's found coins: Init sets up this level's and hides the found ones
        StageManager.GetInstance().alreadyFoundCoins.Clear();
        if (OnLevelStartEvent != null) OnLevelStartEvent(this, new LevelStartEventArgs());

        // open the curtains of the loading that brought us here
        var loading = FindObjectOfType<LoadingManager>();
        if (loading != null && loading.loadingProcess) loading.FinishLoading();

        // StageManager is started after the start event's handlers have run.
        StageManager.GetInstance().Init();
        GameModel.GetInstance().analytic.LogStartLevel();
    }

    // Waits for the given seconds of level time: the wait holds while the level is paused
    public IEnumerator WaitForSeconds(float seconds)
    {
        // Only unpaused frames count. For example, a 2 s wait with 1 s of pause in it lasts about
        // 3 s of real time.
        float passed = 0;
        while (passed < seconds)
        {
            yield return null;
            // The frame's time is added after the yield, so the first resumed frame already
            // counts.
            if (!IsPauseLevel) passed += Time.deltaTime;
        }
    }
    #endregion

    #region Pause
    public void PauseLevel()
    {
        // A toggle: each call flips the pause and raises the pause event with the new state.
        SetPause(!IsPauseLevel);
    }

    private void SetPause(bool pause)
    {
        IsPauseLevel = pause;
        if (OnLevelPauseEvent != null) OnLevelPauseEvent(this, new LevelPauseEventArgs(pause));
    }
    #endregion

    #region LevelEnd
    public void CompleteLevel()
    {
        // Any earlier completion or fail makes this a no-op.
        if (isLevelEnded) return;
        isLevelEnded = true;
        // Pauses without raising the pause event, unlike CompleteLevelTime, which goes through
        // SetPause.
        IsPauseLevel = true;
        // StageManager records the completion before the completion event's handlers run.
        StageManager.GetInstance().LevelComplete();
        if (OnLevelCompleteEvent != null) OnLevelCompleteEvent(this, new LevelCompleteEventArgs());
        GameModel.GetInstance().analytic.LogCompleteLevel();
    }

    public void CompleteLevelTime()
    {
        if (isLevelEnded) return;
        isLevelEnded = true;
        StageManager.GetInstance().LevelTimeComplete();
        SetPause(true);
        if (OnTimeCompleteEvent != null) OnTimeCompleteEvent(this, new LevelTimeEventArgs());
        GameModel.GetInstance().analytic.LogCompleteLevel();
    }

    public void FailLevel()
    {
        if (isLevelEnded) return;
        isLevelEnded = true;
        IsPauseLevel = true;
        if (OnLevelFailEvent != null) OnLevelFailEvent(this, new LevelFailEventArgs());
        GameModel.GetInstance().analytic.LogFailLevel();
    }

    public void RestatCheckpointLevel()
    {
        // Reopens the level, so a later complete or fail is accepted again. The flag is reset
        // before the event runs, and only after that is the level unpaused.
        isLevelEnded = false;
        if (OnLevelRestartCheckpointEvent != null) OnLevelRestartCheckpointEvent(this, new LevelFailEventArgs());
        SetPause(false);
    }
    #endregion

    #region Time
    public void TimesUp()
    {
        // Does not end the level: it only pauses it, so complete and fail stay possible after
        // ResumeAfterTimesUp.
        if (isLevelEnded) return;
        SetPause(true);
        if (OnTimesUpEvent != null) OnTimesUpEvent(this, new LevelTimeEventArgs());
    }

    public void ResumeAfterTimesUp()
    {
        // Unpauses even if the level has ended in the meantime.
        SetPause(false);
        if (OnResumeAfterTimesUpEvent != null) OnResumeAfterTimesUpEvent(this, new LevelTimeEventArgs());
    }
    #endregion
}
