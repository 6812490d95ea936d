/*
 * Shows floating combat text as three text nodes under the overlay root: a front copy tinted by
 * mode and two dark red copies offset diagonally as a shadow. The text is placed at a combat
 * character's position or at a fixed point in the game area, jittered randomly, faded by a
 * coroutine and destroyed after 1.5 seconds. One lazily created instance serves all callers and
 * holds no per-call state.
 */
using System.Collections;
using UnityEngine;

public class SplashTextManager {
    public enum TextMode {
        Normal,
        Stun,
        Miss,
        Bleed,
        Buffed,
        Debuffed,
        Heal,
        ArmorDamage,
        Damage
    };

    public static GameObject floatText;

    /// <summary>
    /// node3 is the visible front copy, and node and node2 form its shadow.
    /// </summary>
    public void DisplayFloatText(CombatEntity entity, string text, TextMode textmode = TextMode.Normal) {
        TreeNodeRender node = TreeNodeRender.InstantiateText().SetParent(RenderHandler.current.overlayRoot);
        TreeNodeRender node2 = TreeNodeRender.InstantiateText().SetParent(RenderHandler.current.overlayRoot);
        TreeNodeRender node3 = TreeNodeRender.InstantiateText().SetParent(RenderHandler.current.overlayRoot);
        node3.text.text = text;
        node.text.text = text;
        node2.text.text = text;

        // Normal mode keeps whatever color the instantiated text already has; the other modes tint
        // only the front copy.
        if (textmode != TextMode.Normal) {
            node3.text.color = RetrieveColor(textmode);
        }

        GameCharacterItem gameCharacterItem = (GameCharacterItem)entity;
        if (gameCharacterItem == null) return;
        Vector2 pos = gameCharacterItem.GetRotatorCenteredPosition();
        node3.text.enabled = true;
        // Random.Range with int arguments returns -10 to 9, so the text is nudged by up to 10
        // units on each axis and repeated hits on one target don't land exactly on top of each
        // other.
        pos.x += Random.Range(-10, 10);
        pos.y += Random.Range(-10, 10);
        node3.text.rectTransform.position = new Vector3(pos.x, pos.y, node3.text.rectTransform.position.z);
        node3.text.rectTransform.sizeDelta = new Vector2(1500, 1500);

        //shadow
        node.text.rectTransform.position = new Vector3(pos.x - 2f, pos.y + 2, node.text.rectTransform.position.z);
        node.text.rectTransform.sizeDelta = new Vector2(1500, 1500);
        node2.text.enabled = true;
        // The two shadow copies sit on opposite diagonals of the front copy: with pos at (100,
        // 50), node lands at (98, 52) and node2 at (102, 48).
        node2.text.rectTransform.position = new Vector3(pos.x + 2f, pos.y - 2, node2.text.rectTransform.position.z);
        node2.text.rectTransform.sizeDelta = new Vector2(1500, 1500);
        node.text.color = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.VeryDarkRed);
        node2.text.color = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.VeryDarkRed);

        // Each coroutine runs on the text component it fades, so it stops once that object is
        // destroyed.
        node3.text.StartCoroutine(UpdateSplashText(node3));
        node.text.StartCoroutine(UpdateSplashText(node));
        node2.text.StartCoroutine(UpdateSplashText(node2));

        UnityEngine.Object.Destroy(node3.text.gameObject, 1.5f);
        UnityEngine.Object.Destroy(node.text.gameObject, 1.5f);
        UnityEngine.Object.Destroy(node2.text.gameObject, 1.5f);
    }

    public void DisplayFloatText(string text, TextMode textmode = TextMode.Normal) {
        TreeNodeRender node = TreeNodeRender.InstantiateText().SetParent(RenderHandler.current.overlayRoot);
        TreeNodeRender node2 = TreeNodeRender.InstantiateText().SetParent(RenderHandler.current.overlayRoot);
        TreeNodeRender node3 = TreeNodeRender.InstantiateText().SetParent(RenderHandler.current.overlayRoot);
        node3.text.text = text;
        node.text.text = text;
        node2.text.text = text;

        if (textmode != TextMode.Normal) {
            node3.text.color = RetrieveColor(textmode);
        }

        // With no entity, the text goes a quarter of the width and three quarters of the height
        // from the game area's origin; an area at (0, 0) sized 800 by 600 gives (200, 450) before
        // jitter.
        Vector2 pos = new Vector2(LetterboxManager.GameAreaX + LetterboxManager.GameAreaWidth / 4, LetterboxManager.GameAreaY + (LetterboxManager.GameAreaHeight / 4 * 3));
        node3.text.enabled = true;
        pos.x += Random.Range(-10, 10);
        pos.y += Random.Range(-10, 10);
        node3.text.rectTransform.position = new Vector3(pos.x, pos.y, node3.text.rectTransform.position.z);
        node3.text.rectTransform.sizeDelta = new Vector2(1500, 1500);

        //shadow
        node.text.rectTransform.position = new Vector3(pos.x - 2f, pos.y + 2, node.text.rectTransform.position.z);
        node.text.rectTransform.sizeDelta = new Vector2(1500, 1500);
        node2.text.enabled = true;
        node2.text.rectTransform.position = new Vector3(pos.x + 2f, pos.y - 2, node2.text.rectTransform.position.z);
        node2.text.rectTransform.sizeDelta = new Vector2(1500, 1500);
        node.text.color = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.VeryDarkRed);
        node2.text.color = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.VeryDarkRed);

        node3.text.StartCoroutine(UpdateSplashText(node3));
        node.text.StartCoroutine(UpdateSplashText(node));
        node2.text.StartCoroutine(UpdateSplashText(node2));

        UnityEngine.Object.Destroy(node3.text.gameObject, 1.5f);
        UnityEngine.Object.Destroy(node.text.gameObject, 1.5f);
        UnityEngine.Object.Destroy(node2.text.gameObject, 1.5f);
    }

    #region Singleton

    private static SplashTextManager instance = null;
    private static readonly object padlock = new object();

    /// <summary>
    /// Lazily creates the one shared instance under a lock, as the combat event directory does.
    /// </summary>
    public static SplashTextManager Instance {
        get {
            lock (padlock) {
                if (instance == null) {
                    instance = new SplashTextManager();
                }
                return instance;
            }
        }
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// The loop runs 150 steps, each waiting at least 0.01 seconds and at least one frame. From the
    /// 51st step on, alpha drops by 0.01 per step, so 99 steps lower it by 0.99 in total unless the
    /// Destroy after 1.5 seconds ends the loop first.
    /// </summary>
    IEnumerator UpdateSplashText(TreeNodeRender node) {
        int count = 0;
        while (count < 150) {
            if (count > 50) {
                Color newColor = node.text.color;
                newColor.a -= 0.01f;
                node.text.color = newColor;
            }
            count++;
            yield return new WaitForSeconds(0.01f);
        }
    }
    #endregion

    /// <summary>
    /// Normal and any mode not listed fall through to VeryLightRed, which is also the color for
    /// Bleed and Damage.
    /// </summary>
    public static Color RetrieveColor(TextMode textmode) {
        Color tc;
        if (textmode == TextMode.Stun) {
            tc = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightYellow);
        }
        else if (textmode == TextMode.Miss) {
            tc = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.VeryLightGray);
        }
        else if (textmode == TextMode.Bleed) {
            tc = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.VeryLightRed);
        }
        else if (textmode == TextMode.Buffed) {
            tc = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightOrange);
        }
        else if (textmode == TextMode.Debuffed) {
            tc = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.Gray);
        }
        else if (textmode == TextMode.Heal) {
            tc = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.LightGreen);
        }
        else if (textmode == TextMode.ArmorDamage) {
            tc = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.VeryLightCyan);
        }
        else if (textmode == TextMode.Damage) {
            tc = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.VeryLightRed);
        }
        else {
            tc = RenderHandler.GetColorFromPalette(RenderHandler.ColorPalette.VeryLightRed);
        }

        return tc;
    }
}
