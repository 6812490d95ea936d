/*
 * A GameAction that is always valid and animates nothing: its step returns false immediately,
 * leaving only the constructor's nextTimeSeconds delay.
 */
using UnityEngine;

public class EmptyAction : GameAction {
    
    public EmptyAction(double waitNextSeconds = 0) {
        nextTimeSeconds = waitNextSeconds;
    }

    public override bool IsValid()
    {
        return true;
    }

    public override bool AnimationStep(double currentTime) {
        return false;
    }

    public override void AnimationBegin(double currentTime) {
    }

    public override void AnimationEnd(double currentTime) {
    }
}
