/*
 * Models one UI window as a plain object that wraps a frame GameObject and a lookup of child
 * elements keyed by id. Elements are registered and then fetched by id. Show, Hide and Toggle only
 * flip the root's active flag, while Close destroys the window for good. After Close the root is
 * null, so IsAlive is false and the guarded methods do nothing.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

/// <summary>
/// A popup/panel assembled from a frame prefab + elements bound by id.
/// </summary>
public class CustomUIWindow
{
	public string id;
	public string layerId;
	public GameObject root;
	public CustomUIWindowFrame frame;
	public bool closeOnEscape;
	public bool useMetaPrefabs;
	public bool useMachineryStyle;
	public Action onClose;

	private readonly Dictionary<string, CustomUIElement> elements = new Dictionary<string, CustomUIElement>();

	/// <summary>
	/// Unity overloads the null check, so this also turns false once the root object has been
	/// destroyed.
	/// </summary>
	public bool IsAlive => root != null;
	/// <summary>
	/// activeSelf ignores the parents, so a window under an inactive parent still reports itself
	/// visible.
	/// </summary>
	public bool IsVisible => root != null && root.activeSelf;

	public RectTransform Rect => root == null ? null : root.transform as RectTransform;
	/// <summary>
	/// Falls back to the window's own rect when there is no frame or its content root is unset.
	/// </summary>
	public RectTransform ContentRoot => frame != null && frame.contentRoot != null ? frame.contentRoot : Rect;

	public void RegisterElement(CustomUIElement element)
	{
		// An element without an id could never be looked up, so it is dropped without a warning.
		if (element == null || string.IsNullOrEmpty(element.id))
			return;
		if (elements.ContainsKey(element.id))
			Debug.LogWarning("[CustomUI] Window '" + id + "' already has an element '" + element.id + "', overwriting");
		// The indexer replaces the earlier element, where Add would throw on a duplicate id.
		elements[element.id] = element;
	}

	public CustomUIElement Get(string elementId)
	{
		if (elements.TryGetValue(elementId, out var element))
			return element;
		// A missing id is only logged, so callers must handle the null result.
		Debug.LogWarning("[CustomUI] Window '" + id + "' has no element '" + elementId + "'");
		return null;
	}

	public void Show()
	{
		if (root == null)
			return;
		root.SetActive(true);
		// Making the root the last sibling draws it above the other children of the same parent.
		BringToFront();
	}

	public void Hide()
	{
		if (root != null)
			root.SetActive(false);
	}

	public void Toggle()
	{
		if (IsVisible)
			Hide();
		else
			Show();
	}

	public void Close()
	{
		// The manager is told before the callback runs and before the root is destroyed.
		if (CustomUIManager.Instance != null)
			CustomUIManager.Instance.NotifyWindowClosed(this);
		// A throwing callback is logged and swallowed, so the root is still destroyed below.
		try { onClose?.Invoke(); } catch (Exception e) { Debug.LogError($"[CustomUI] onClose of window '{id}' threw: {e}"); }
		if (root != null)
		{
			UnityEngine.Object.Destroy(root);
			// Clearing the reference makes IsAlive false and keeps a second Close from destroying
			// the root again.
			root = null;
		}
	}

	public void SetTitle(string title)
	{
		if (frame != null && frame.titleText != null)
		{
			// Отключаем LocalizeStringEvent на GameObject'е — иначе он перезапишет
			// наш текст при смене языка.
			var localizeEvent = frame.titleText.GetComponent<LocalizeStringEvent>();
			if (localizeEvent != null)
				localizeEvent.enabled = false;
			frame.titleText.text = title;
		}
	}

	public void SetSize(float width, float height)
	{
		if (Rect != null)
			Rect.sizeDelta = new Vector2(width, height);
	}

	public void SetPosition(Vector2 anchoredPosition)
	{
		if (Rect != null)
			Rect.anchoredPosition = anchoredPosition;
	}

	public void Center()
	{
		// A zero anchored position puts the pivot on the anchors, so the window is centered only
		// when its anchors sit in the middle of the parent.
		if (Rect != null)
			Rect.anchoredPosition = Vector2.zero;
	}

	public void BringToFront()
	{
		if (root != null)
			root.transform.SetAsLastSibling();
	}
}

/// <summary>
/// Component on the window frame prefab. Holds references to static frame parts;
/// dynamic elements are instantiated into <see cref="contentRoot"/>.
/// </summary>
public class CustomUIWindowFrame : MonoBehaviour
{
	[Tooltip("Where builder content is instantiated. Should carry a VerticalLayoutGroup " +
			 "(childControlWidth/Height on, childForceExpandHeight off).")]
	public RectTransform contentRoot;
	[Tooltip("Optional title text on the window header.")]
	public TextMeshProUGUI titleText;
	[Tooltip("Optional close button. CustomUIWindow wires it to Close() automatically.")]
	public Button closeButton;
	[Tooltip("Optional drag handler (usually on the header). Toggled by CustomUIBuilder.SetDraggable.")]
	public UIDragHandler dragHandle;
}
