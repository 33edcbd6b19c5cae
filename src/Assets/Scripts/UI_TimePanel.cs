/*
 * Counts down time for timed levels and is reached through a static instance. StartTimer runs a
 * coroutine that counts down by frame time, waits while the level is paused, and updates the label
 * about once a second. When time runs out or fail is set, OnTimeIsUp fires. StopTimer, or Bob
 * starting to die, stops the coroutine instead, so the event is not raised.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UI_TimePanel : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Text timeText;
    float _fullTime = 0;
    float timer = 0;

    public static UI_TimePanel _instance;

    public static UI_TimePanel Instance
    {
        get { return _instance; }
    }

    public System.Action OnTimeIsUp;

    private bool pause;
    public bool fail;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            // A second instance disables itself and leaves the static reference as it is.
            enabled = false;
        }
    }
    // Use this for initialization
    void Start()
    {
        // Subscribed before SetupTimer so the pause state is tracked from the start.
        Level.Instance.OnLevelPauseEvent += Instance_OnLevelPauseEvent;
        Level.Instance.onBobStartsDie += OnBobStartsDie;
        StageManager.GetInstance().SetupTimer();
    }

    private void OnBobStartsDie()
    {
        // Stops the countdown so OnTimeIsUp is not raised during the death.
        StopAllCoroutines();
    }

    private void OnDestroy()
    {
        // Skips unsubscribing if Level has already been destroyed.
        if (Level.Instance != null)
        {
            Level.Instance.OnLevelPauseEvent -= Instance_OnLevelPauseEvent;
            Level.Instance.onBobStartsDie -= OnBobStartsDie;
        }
    }

    private void Instance_OnLevelPauseEvent(object sender, LevelPauseEventArgs e)
    {
        pause = e.IsPause;
    }

    /// <summary>
    /// Запускает коротинну таймера.
    /// </summary>
    /// <param name="stopTime">Количество секунд</param>
    public void StartTimer(float stopTime)
    {
        StartCoroutine(Timer(stopTime));
    }

    IEnumerator Timer(float fullTime)
    {
        _fullTime = fullTime;
        timer = fullTime;
        float lastShownTime = fullTime;
        timeText.text = GetFormatTime(timer);

        while (timer >= 0 && !fail)
        {
            while (pause)
            {
                yield return null;
            }

            timer -= Time.deltaTime;

            // For example, starting from 60, once timer falls to 58.98 the gap is 1.02, so "0:59"
            // is shown and 59 is stored.
            if (lastShownTime - timer >= 1)
            {
                timeText.text = GetFormatTime(Mathf.RoundToInt(timer));
                lastShownTime = Mathf.RoundToInt(timer);
            }

            yield return null;
        }

        if (OnTimeIsUp != null)
            OnTimeIsUp.Invoke();
    }

    public float GetTimer()
    {
        return timer;
    }

    public float GetPassedTime()
    {
        return _fullTime - timer;
    }

    /// <summary>
    /// Останавливает таймер.
    /// </summary>
    public void StopTimer()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// 125 gives 2 minutes and 5 seconds, shown as "2:05"; minutes wrap past 60.
    /// </summary>
    private string GetFormatTime(float time){
        int seconds = (int)(time % 60);
        int minutes = (int)(time / 60) % 60;
        return string.Format("{0:0}:{1:00}", minutes, seconds);
    }

    public void SetTimerToZero()
    {
        // Leaves one second on a running countdown, which then ends and raises OnTimeIsUp.
        timer = 1;
    }
}
