/*
 * Keeps a list of registered wanted elements and, when an arrest is reported by identifier, calls
 * OnArrested on every element whose identifier equals that id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WantedUIManager : MonoBehaviour {

	private List<WantedElement> wantedElements = new List<WantedElement>();
	public static WantedUIManager Instance { get; private set; }

	private void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this);
		} else {
			Instance = this;
		}
	}

	// Start is called before the first frame update
	private void Start() {
	}

	// Update is called once per frame
	private void Update() {
	}

	public void RegisterElement(WantedElement wantedElement) {
		// Duplicates are kept, so an element registered twice is notified twice; Remove drops one
		// occurrence.
		wantedElements.Add(wantedElement);
	}

	public void UnregisterElement(WantedElement wantedElement) {
		wantedElements.Remove(wantedElement);
	}

	public void OnArrested(string id) {
		foreach (var element in wantedElements) {
			if (element.identifier.Equals(id)) {
				element.OnArrested();
			}
		}
	}
}
