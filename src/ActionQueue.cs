using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single shared queue. Each action's animation and wait run side by side. The next action starts
/// after nextTimeSeconds, not when the animation ends.
/// </summary>
public class ActionQueue
{
    //Dequeue to allow adding to the front for priority handling
    Deque<GameAction> actions = new Deque<GameAction>();

    static ActionQueue currentInstance;
    public static ActionQueue current
    {
        get
        {
            if (currentInstance == null)
            {
                currentInstance = new ActionQueue();
            }
            return currentInstance;
        }
    }

    /// <summary>
    /// Jumps ahead of everything already queued.
    /// </summary>
    public void AddFirst(GameAction action)
    {
        actions.PushLeft(action);
    }

    public void AddLast(GameAction action)
    {
        actions.PushRight(action);
    }

    public void Add(GameAction action)
    {
        AddLast(action);
    }

    public void Append(GameAction action)
    {
        AddLast(action);
    }

    /// <summary>
    /// Bypasses the queue and lock. Only the animation runs: no beginFunc, endFunc or mouse
    /// blocking, and no Next afterwards.
    /// </summary>
    public void StartImmediately(GameAction action)
    {
        if (action == null)
        {
            return;
        }
        OverlayHandler.current.StartCoroutine(AnimationCoroutine(action));
    }

    public bool HasNext()
    {
        ClearInvalid();
        return !actions.IsEmpty;
    }

    //Note that this function will return false if the queue was empty or contained only invalid/purged actions.
    //Use HasNext() and ClearInvalid() as necessary to handle invalid actions.
    bool locked = false;
    /// <summary>
    /// locked stays true until the running action's NextCoroutine finishes, so calls made meanwhile
    /// return false without starting anything.
    /// </summary>
    public bool Next()
    {
        if (locked)
        {
            return false;
        }
        //"Lock" while starting the action coroutines.
        if (!HasNext())
        {
            return false;
        }

        locked = true;
        // HasNext purged only invalid actions at the front. Later invalid ones are skipped when
        // they reach it.
        GameAction action = actions.PopLeft();

        OverlayHandler.current.StartCoroutine(AnimationCoroutine(action));
        // The deadline is fixed now, so it counts from the start of the animation.
        OverlayHandler.current.StartCoroutine(NextCoroutine(action, Time.timeAsDouble + action.nextTimeSeconds));
        return true;
    }

    void ClearInvalid()
    {
        while (!actions.IsEmpty)
        {
            if (actions.PeekLeft().IsValid())
            {
                break;
            }
            actions.PopLeft();
        }
    }

    IEnumerator AnimationCoroutine(GameAction gameAction, float fps = 30)
    {
        gameAction.AnimationBegin(Time.timeAsDouble);

        //Clamp the FPS to reasonable bounds
        if (fps < 0.01f) fps = 0.01f;
        if (fps > 240) fps = 240;
        
        int count=0;
        while (gameAction.AnimationStep(Time.timeAsDouble))
        {
            // Safety cap of 1000*fps steps. At 30 fps that is 30000 steps, about 1000 s.
            if (count>1000*fps)
            {
                break;
            }
            count++;
            // WaitForSeconds uses scaled time and yields at least a frame, so the real step rate
            // can be lower than fps.
            yield return new WaitForSeconds(1 / fps);
        }

        gameAction.AnimationEnd(Time.timeAsDouble);
    }

    //Wait for an indeterminate amount of time before running the end function
    IEnumerator NextCoroutine(GameAction gameAction, double nextTime, float timerPrecision = 0.1f)
    {
        bool doBlockUI = false;
        if (gameAction.blockUI)
        {
            doBlockUI = true;
        }

        if (doBlockUI)
        {
            OverlayHandler.current.BlockMouse();
        }

        gameAction.beginFunc?.Invoke();

        //Clamp the timer precision to reasonable bounds
        if (timerPrecision < 0.0001f) timerPrecision = 0.0001f;
        if (timerPrecision > 10) timerPrecision = 10f;

        int count = 0;
        while (Time.timeAsDouble < nextTime)
        {
            // Safety cap of 1000/precision checks. At 0.1 that is 10000 checks, about 1000 s.
            if (count > 1000 / timerPrecision)
            {
                break;
            }
            count++;
            yield return new WaitForSeconds(timerPrecision);
        }

        gameAction.endFunc?.Invoke();
        // Unlocked before the final Next so the queue can continue.
        locked = false;
        if (doBlockUI)
        {
            OverlayHandler.current.UnblockMouse();
        }

        //Check the queue again manually,
        //but only after we've completed all tasks.
        Next();
    }
}
