/*
 * A no-op base for input handlers: every InputActionHandler hook has an empty body, OnEventInit
 * returns true, OnEventUpdate returns false and no keys are listened to, so subclasses override
 * only the hooks they use.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class EmptyActionHandler : InputActionHandler {

    public override List<KeyCode> keyListeners => new();

    protected override bool OnEventInit() => true;

    protected override void OnEventPress(ISet<KeyCode> keysPressed) {
    }

    protected override void OnEventRelease(ISet<KeyCode> keysReleased) {
    }

    protected override void OnEventMouseMove(Vector3 mousePosition, Vector3 mouseDelta) {
    }

    protected override void OnEventMouseScroll(Vector2 scrollDelta) {
    }

    protected override bool OnEventUpdate() => false;

    protected override void OnEventReset() {
    }
}
