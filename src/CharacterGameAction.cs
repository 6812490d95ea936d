/*
 * Animates one character's background over a time window, offsetting its position and/or tinting
 * its image with functions of the seconds since the animation began. AnimationBegin records the
 * start time, origin position and color. AnimationStep applies the functions and returns true
 * while the window is open. AnimationEnd restores the position and sets the color to white.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharacterGameAction : GameAction {
    public double startAnimationTime { get; protected set; }
    public double animationTimeSeconds { get; protected set; }

    private GameCharacterItem character { get; set; }
    private Func<double,Vector2> characterTranslationWithTimeFunc { get; set; }
    private RectTransform characterRectTransform { get; set; }
    private Vector2 characterOriginPosition { get; set; }
    private Func<double,Vector4> characterColorWithTimeFunc { get; set; }
    private Image characterImage { get; set; }
    private Vector4 characterOriginColor { get; set;}

    public CharacterGameAction(GameCharacterItem character) {
        this.character = character;
    }

    public CharacterGameAction ModulatePosition(Func<double, Vector2> translationWithTime) {
        if(character != null) {
            characterTranslationWithTimeFunc = translationWithTime;
            characterRectTransform = character?.characterBackground.rectTransform;
        }
        return this;
    }

    public CharacterGameAction ModulateColor(Func<double, Vector4> colorWithTime) {
        if(character != null) {
            characterColorWithTimeFunc = colorWithTime;
            characterImage = character?.characterBackground.image;
        }
        return this;
    }

    /// <summary>
    /// An animationSeconds of -1 makes the animation last as long as nextSeconds: SetSyncTime(0.5)
    /// sets both to 0.5, while SetSyncTime(0.2, 1.0) sets them to 0.2 and 1.0.
    /// </summary>
    public CharacterGameAction SetSyncTime(double nextSeconds, double animationSeconds = -1) {
        if(animationSeconds == -1) {
            animationSeconds = nextSeconds;
        }
        this.nextTimeSeconds = nextSeconds;
        this.animationTimeSeconds = animationSeconds;
        return this;
    }

    public CharacterGameAction SetAsyncTime(double animationSeconds) {
        this.nextTimeSeconds = 0;
        this.animationTimeSeconds = animationSeconds;
        return this;
    }

    public override bool IsValid() {
        if(character == null) {
            return false;
        }

        if(character.isDead) {
            return false;
        }

        // With neither function bound there is nothing to animate.
        if(characterColorWithTimeFunc == null && characterTranslationWithTimeFunc == null) {
            return false;
        }
        return true;
    }

    public override bool AnimationStep(double currentTime) {
        var characterTranslation = characterTranslationWithTimeFunc?.Invoke(currentTime - startAnimationTime) ?? Vector2.zero;
        var characterColor = characterColorWithTimeFunc?.Invoke(currentTime - startAnimationTime) ?? characterOriginColor;

        if(characterRectTransform != null) {
            // Resetting to the origin before adding the offset makes the translation absolute
            // rather than cumulative. A function returning (0, 10t) puts the image 5 units above
            // its origin at t = 0.5, however many steps have run.
            characterRectTransform.position = characterOriginPosition;
            characterRectTransform.anchoredPosition += characterTranslation;
        }

        if(characterImage != null) {
            characterImage.color = characterColor;
        }

        // The last frame is still applied before this check. With a start of 2.0 and 1.5 animation
        // seconds, steps return false from currentTime 3.5 on.
        if(currentTime >= (startAnimationTime + animationTimeSeconds)) {
            return false;
        }
        return true;
    }

    public override void AnimationBegin(double currentTime) {
        // The start time comes from Time.timeAsDouble, not currentTime, so the elapsed time in
        // AnimationStep assumes currentTime is on that same clock.
        startAnimationTime = Time.timeAsDouble;
        if(characterRectTransform != null) {
            characterOriginPosition = characterRectTransform.position;
        }
        if(characterImage != null) {
            characterOriginColor = characterImage.color;
        }
    }

    public override void AnimationEnd(double currentTime) {
        if(characterRectTransform != null) {
            characterRectTransform.position = characterOriginPosition;
        }
        if(characterImage != null) {
            characterImage.color = Vector4.one;
        }
    }

}
