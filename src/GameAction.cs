/*
 * Base for timed actions. Subclasses implement validity and the begin, step and end hooks, while
 * this class holds the shared delay, optional begin and end callbacks, and a UI-blocking flag that
 * defaults to true.
 */
using System;
using UnityEngine;

public abstract class GameAction {
    public double nextTimeSeconds { get; protected set; }
    public Action beginFunc { get; private set; }
    public Action endFunc { get; private set; }
    public bool blockUI { get => _blockUI; }
    private bool _blockUI = true;

    /// <summary>
    /// Returns the base type, so chain subclass setters before these.
    /// </summary>
    public GameAction SetBeginFunc(Action beginFunc) {
        this.beginFunc = beginFunc;
        return this;
    }

    public GameAction SetEndFunc(Action endFunc) {
        this.endFunc = endFunc;
        return this;
    }

    public GameAction SetBlockUI(bool blockUI) {
        _blockUI = blockUI;
        return this;
    }

    public abstract bool IsValid();
    public abstract bool AnimationStep(double currentTime);
    public abstract void AnimationBegin(double currentTime);
    public abstract void AnimationEnd(double currentTime);
}
