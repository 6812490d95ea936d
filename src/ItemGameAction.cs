/*
 * Animates an item element's fake rotator relative to an anchor character. It places the rotator
 * at the anchor's centered rotator position plus a time-based offset and tints it through the
 * item's fake background. AnimationBegin records the start time, origin position and color and
 * shows the fake background. AnimationStep repositions and recolors until the window closes or the
 * item or anchor is destroyed. AnimationEnd restores the position and color and hides the fake
 * background.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemGameAction : GameAction {
    public double startAnimationTime { get; protected set; }
    public double animationTimeSeconds { get; protected set; }

    private GameItemElement item { get; set; }
    private GameCharacterItem anchor { get; set; }
    private Func<double,Vector2> itemTranslationWithTimeFunc { get; set; }
    private RectTransform itemRectTransform { get; set; }
    private Vector2 itemOriginPosition { get; set; }
    private Func<double,Vector4> itemColorWithTimeFunc { get; set; }
    private Image itemImage { get; set; }
    private Vector4 itemOriginColor { get; set;}

    public ItemGameAction(GameItem gameItem, GameCharacterItem anchor) {
        // Item and anchor are stored only together, and only when the item is a GameItemElement.
        // Any other input leaves item null, so IsValid returns false.
        var gameItemElement = gameItem as GameItemElement;
        if(gameItemElement != null && anchor != null) {
            this.item = gameItemElement;
            this.anchor = anchor;
        }
    }

    public ItemGameAction ModulatePosition(Func<double, Vector2> translationWithTime) {
        if(item != null) {
            itemTranslationWithTimeFunc = translationWithTime;
            itemRectTransform = item?.fakeRotator.rectTransform;
        }
        return this;
    }

    public ItemGameAction ModulateCasterColor(Func<double, Vector4> colorWithTime) {
        if(item != null) {
            itemColorWithTimeFunc = colorWithTime;
            itemImage = item?.fakeRotator.image;
        }
        return this;
    }

    public ItemGameAction SetSyncTime(double nextSeconds, double animationSeconds = -1) {
        if(animationSeconds == -1) {
            animationSeconds = nextSeconds;
        }
        this.nextTimeSeconds = nextSeconds;
        this.animationTimeSeconds = animationSeconds;
        return this;
    }

    public ItemGameAction SetAsyncTime(double animationSeconds) {
        this.nextTimeSeconds = 0;
        this.animationTimeSeconds = animationSeconds;
        return this;
    }

    public override bool IsValid() {
        if(item == null) {
            return false;
        }

        if(itemColorWithTimeFunc == null && itemTranslationWithTimeFunc == null) {
            return false;
        }
        return true;
    }

    public override bool AnimationStep(double currentTime) {
        if(item != null && item.IsDestroyed())
        {
            return false;
        }

        if(anchor != null && anchor.IsDestroyed())
        {
            return false;
        }

        // These functions receive currentTime itself, not the time since AnimationBegin.
        var itemTranslation = itemTranslationWithTimeFunc?.Invoke(currentTime) ?? Vector2.zero;
        var itemColor = itemColorWithTimeFunc?.Invoke(currentTime) ?? itemOriginColor;

        if(itemRectTransform != null) {
            // Each step re-anchors to the anchor's current rotator position, so the item follows a
            // moving anchor and the offset does not accumulate.
            itemRectTransform.position = anchor.GetRotatorCenteredPosition();
            itemRectTransform.anchoredPosition += itemTranslation;
        }

        if(itemImage != null) {
            item.ToggleFakeBackground(true, itemColor);
        }

        // With a start of 1.0 and 0.5 animation seconds, steps return false from currentTime 1.5
        // on.
        if(currentTime >= (startAnimationTime + animationTimeSeconds)) {
            return false;
        }
        return true;
    }

    public override void AnimationBegin(double currentTime) {
        // The start time is recorded before the destroyed check, but origin values are captured
        // only for a live item.
        startAnimationTime = Time.timeAsDouble;
        if(item != null && item.IsDestroyed()) {
            return;
        }
        if(itemRectTransform != null) {
            itemOriginPosition = itemRectTransform.position;
        }
        if(itemImage != null) {
            itemOriginColor = itemImage.color;
            item.ToggleFakeBackground(true, itemOriginColor);
        }
    }

    public override void AnimationEnd(double currentTime) {
        if(item != null && item.IsDestroyed()) {
            return;
        }
        if(itemRectTransform != null) {
            itemRectTransform.position = itemOriginPosition;
        }
        // Restores the color captured at begin, then hides the fake background with that same
        // color.
        if(itemImage != null) {
            itemImage.color = itemOriginColor;
            item.ToggleFakeBackground(false, itemOriginColor);
        }
    }

}
