/*
 * Plays ability visuals for raid characters; only casting has a visible effect, a fake background
 * placed at the caster that fades out and then hides before an optional callback runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class RaidAnimation
{
    public static void AnimateCastingAbility(GameCharacterItem caster, GameItemElement abilityItem, Action callback = null)
    {
        if (caster == null || abilityItem == null || abilityItem.ability == null) return;
        abilityItem.ToggleFakeBackground(true);
        abilityItem.fakeMiddle.rectTransform.pivot = new Vector2(0.2f, 0.5f);
        Vector2 pos = caster.GetRotatorCenteredPosition();
        abilityItem.fakeMiddle.rectTransform.position = new Vector3(pos.x, pos.y, abilityItem.fakeMiddle.rectTransform.position.z);
        abilityItem.fakeBackground.StartCoroutine(FadeItem(abilityItem, callback));
    }

    private static IEnumerator FadeItem(GameItemElement element, Action callback = null)
    {
        int count = 0;
        float opacity = 1;
        // 150 steps of at least 0.01 s each: steps 0 to 50 keep full opacity, the next 99 each
        // subtract 0.01, leaving about 0.01 before the background is hidden and the callback
        // fires.
        while (count < 150)
        {
            if (count > 50)
            {
                opacity -= 0.01f;
                element.ToggleFakeBackground(true, opacity);
            }
            count++;
            yield return new WaitForSeconds(0.01f);
        }
        element.ToggleFakeBackground(false, opacity);
        callback?.Invoke();
    }

    public static void AnimateReceivingAbility(GameCharacterItem receiver, GameItemElement abilityItem)
    {
        if (receiver == null || abilityItem == null || abilityItem.ability == null) return;
    }

    public static void AnimateReceivingEffect(GameCharacterItem receiver, CombatAbilityEffect effect)
    {
        if (receiver == null) return;
    }

    public static void AnimateDeath(GameCharacterItem receiver)
    {

    }
}
