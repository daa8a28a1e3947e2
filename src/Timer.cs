using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a timer reports to its listeners.
/// </summary>
public enum TimerNotification
{
    FINISHED
}

public delegate void TimerEventHandler(TimerNotification notification);

/// <summary>
/// A countdown of a fixed duration. Started timers advance themselves once a frame (TimerDriver),
/// on unscaled time unless scaledTime is true, so countdowns run while the game is paused.
/// Notified is raised once when the duration is reached (once per period when repeating).
/// </summary>
public class Timer
{
    static readonly List<Timer> running = new List<Timer>();
    static TimerDriver driver;

    readonly float duration;
    readonly bool scaledTime;
    float elapsed;
    bool repeat;
    bool counting;
    bool started;
    int startFrame;

    public event TimerEventHandler Notified;

    public bool HasStarted
    {
        get { return started; }
    }

    public Timer(float duration, bool scaledTime = false)
    {
        this.duration = duration;
        this.scaledTime = scaledTime;
        EnsureDriver();
    }

    /// <summary>
    /// Restarts from 0. Without repeat the timer notifies once and then stops counting.
    /// </summary>
    public void Start(bool repeat = false)
    {
        EnsureDriver();
        this.repeat = repeat;
        elapsed = 0;
        started = true;
        counting = true;
        // The frame that starts the timer does not count towards it.
        startFrame = Time.frameCount;
        if (!running.Contains(this))
        {
            running.Add(this);
        }
    }

    /// <summary>
    /// Cancels the pending notification and clears HasStarted.
    /// </summary>
    public void Stop()
    {
        counting = false;
        started = false;
        elapsed = 0;
        running.Remove(this);
    }

    /// <summary>
    /// Halts counting; Start counts again from 0.
    /// </summary>
    public void Pause()
    {
        counting = false;
        running.Remove(this);
    }

    /// <summary>
    /// Elapsed time as a fraction of the duration, 0 to 1.
    /// </summary>
    public float GetCompletion()
    {
        if (duration <= 0)
        {
            return (started && !counting && elapsed >= duration) ? 1f : 0f;
        }
        return elapsed / duration;
    }

    void Advance()
    {
        if (!counting || startFrame == Time.frameCount)
        {
            return;
        }
        elapsed += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
        if (elapsed < duration)
        {
            return;
        }
        if (repeat && duration > 0)
        {
            elapsed -= duration;
        }
        else
        {
            elapsed = duration;
            counting = false;
            running.Remove(this);
        }
        // The state is settled before listeners run, so a listener may Start or Stop this timer.
        if (Notified != null)
        {
            Notified(TimerNotification.FINISHED);
        }
    }

    /// <summary>
    /// Called by TimerDriver once a frame. Works on a copy, so listeners may start and stop timers.
    /// </summary>
    public static void AdvanceAll()
    {
        Timer[] timers = running.ToArray();
        for (int i = 0; i < timers.Length; i++)
        {
            timers[i].Advance();
        }
    }

    static void EnsureDriver()
    {
        // A destroyed driver compares equal to null; the timers it drove belonged to the scene
        // that went with it.
        if (driver == null)
        {
            running.Clear();
            GameObject go = new GameObject("Timers");
            Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<TimerDriver>();
        }
    }
}
