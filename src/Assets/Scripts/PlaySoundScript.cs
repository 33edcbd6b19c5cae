/*
 * Plays named sounds through AudioControl, either at once or after pauseDuration seconds of
 * unpaused game time, and keeps at most one sound of its own playing. The current sound is paused
 * and resumed with the game, and its reference is cleared when MasterAudio reports it finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlaySoundScript : BaseItem
{
    public float pauseDuration;

    public string defaultSound;

    protected bool gamePaused = false;

    protected float timerTime = 0f;
    protected Coroutine currentCoroutine = null;

    protected PlaySoundResult currentSound = null;

    public void DoPlaySound()
    {
        DoPlayCustomSound(defaultSound);
    }

    public void DoPlayCustomSound(string soundName)
    {
        if (pauseDuration > 0)
        {
            // Each call restarts the delay, so with pauseDuration 2, calls at 0 s and 1.5 s give
            // one sound at about 3.5 s.
            StopCurrentCoroutine();

            currentCoroutine = StartCoroutine(UpdateTimerThread(soundName));
        }
        else
        {
            DoForcedPlayCustomSound(soundName);
        }
    }

    public void DoForcedPlayCustomSound(string soundName)
    {
        // Stops and forgets the previous sound before starting the next.
        EmptyCurrentSound();
        currentSound = AudioControl.GetInstance().PlaySound(soundName);

        if (currentSound != null && currentSound.SoundPlayed)
        {
            currentSound.ActingVariation.SoundFinished += OnSoundFinished;
        }
        else
        {
            // A failed or skipped play leaves no reference, so pause handling and cleanup do
            // nothing.
            currentSound = null;
        }
    }

    protected IEnumerator UpdateTimerThread(string soundName)
    {
        timerTime = 0f;
        while (timerTime < pauseDuration)
        {
            // Uses scaled deltaTime, and only while gamePaused is false, so time spent paused
            // doesn't count toward the delay.
            if (!gamePaused)
            {
                timerTime += Time.deltaTime;
            }

            yield return null;
        }

        StopCurrentCoroutine();
        DoForcedPlayCustomSound(soundName);
    }

    protected bool StopCurrentCoroutine()
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
            currentCoroutine = null;

            return true;
        }
        return false;
    }

    protected override void OnPause(bool IsPause)
    {
        base.OnPause(IsPause);

        if (currentSound != null && currentSound.SoundPlayed && currentSound.ActingVariation && currentSound.ActingVariation.VarAudio)
        {
            if (IsPause)
            {
                currentSound.ActingVariation.VarAudio.Pause();
            }
            else
            {
                currentSound.ActingVariation.VarAudio.UnPause();
            }
        }

        gamePaused = IsPause;
    }

    protected void OnSoundFinished()
    {
        EmptyCurrentSound();
    }

    protected void EmptyCurrentSound()
    {
        if (currentSound != null && currentSound.SoundPlayed && currentSound.ActingVariation)
        {
            if (currentSound.ActingVariation.VarAudio)
            {
                currentSound.ActingVariation.VarAudio.Stop();
            }

            // Unsubscribes so a finished or replaced variation no longer calls back into this
            // script.
            currentSound.ActingVariation.SoundFinished -= OnSoundFinished;
        }

        currentSound = null;
    }
}
