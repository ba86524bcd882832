/*
 * Caches the sprite renderers of the direct children at start, sets their alpha together, and
 * remembers the last opacity set.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChildOpacity : MonoBehaviour {
	
	private List<SpriteRenderer> _childRenderers = new List<SpriteRenderer>();
	private float _opacity = 1f;
	
	private void Start() {
		
		// Only direct children are visited, not deeper descendants, and children without a
		// SpriteRenderer are skipped.
		foreach (Transform child in this.transform) {
			SpriteRenderer childRenderer = child.GetComponent<SpriteRenderer>();
			if (childRenderer != null) {
				_childRenderers.Add(childRenderer);
			}
		}
		
		_opacity = 1f;
		
	}

	/// <summary>
	/// Keeps each renderer's RGB and changes only alpha. Before Start runs the list is empty, so
	/// only the stored value changes.
	/// </summary>
	public void SetOpacity(float newOpacity) {
		
		for (int i = 0; i < _childRenderers.Count; i++) {
			SpriteRenderer renderer = _childRenderers[i];
			
			Color newColor = renderer.color;
			newColor.a = newOpacity;
			
			_childRenderers[i].color = newColor;
		}
		
		_opacity = newOpacity;
		
	}
	
	public float GetOpacity() {
		return _opacity;
	}

}
