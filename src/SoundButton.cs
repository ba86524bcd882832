/*
 * Extends the UI button so a press plays a down sound and shifts an optional content object, and a
 * release back to Highlighted or Normal restores the content and plays an up sound at least 0.15 s
 * after the down sound. All of this runs from DoStateTransition, which acts only when the state
 * differs from the last one seen and records the press time that the up-sound coroutine later
 * reads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class SoundButton : UnityEngine.UI.Button,IBeginDragHandler,IEndDragHandler,IDragHandler
{
	/// <summary>
	/// Captured in Start; the content offset is always applied to this stored position rather than
	/// added to the current one, so repeated presses never drift.
	/// </summary>
	private Vector3 _originalContentPosition;
	/// <summary>
	/// Lets DoStateTransition ignore repeated calls with the same state and tell a release from
	/// Pressed apart from other changes.
	/// </summary>
	private UnityEngine.UI.Selectable.SelectionState _previousState;
	/// <summary>
	/// Real time, so the up-sound delay ignores Time.timeScale.
	/// </summary>
	private float _downPressTime;

	private RectTransform _targetTransform;
	private RectTransform _highlightTransform;

	private const bool DISABLE_HIGHLIGHTS = true;

	public string onButtonDownSound;
	public string onButtonUpSound;
	public GameObject highlightImageObj;
	public Vector2 onBtnDownHighlightOffset = new Vector2(0.0f, 3.0f);
	public bool positionHighlightToButton = true;
	public GameObject postionHighlightToAnotherObj;
	public GameObject buttonContent;
	public Vector2 contentOffset;

	private Vector2 _currentOffset = Vector2.zero;

	protected override void Start()
	{
		base.Start();
		highlightImageObj = null;
		if(highlightImageObj != null)
		{
			_highlightTransform = highlightImageObj.GetComponent<RectTransform>();

			if(postionHighlightToAnotherObj != null)
			{
				_targetTransform = postionHighlightToAnotherObj.GetComponent<RectTransform>();
			}
			else
			{
				_targetTransform = GetComponent<RectTransform>();
			}
			UnHighlight();
		}

		if(buttonContent != null)
		{
			_originalContentPosition = buttonContent.GetComponent<RectTransform>().anchoredPosition;
		}
	}

	/// <summary>
	/// Each frame the highlight copies the target's scale and anchors and sits _currentOffset below
	/// it. For example, an offset of (0,3) while pressed places it 3 units lower.
	/// </summary>
	void Update()
	{
		if(_highlightTransform != null && positionHighlightToButton)
		{
			_highlightTransform.localScale = _targetTransform.localScale;
			_highlightTransform.anchorMin = _targetTransform.anchorMin;
			_highlightTransform.anchorMax = _targetTransform.anchorMax;
			_highlightTransform.anchoredPosition = _targetTransform.anchoredPosition - _currentOffset;
		}
	}

	/// <summary>
	/// The base transition still runs on every call, so tinting or sprite swaps keep working even
	/// when the state repeats.
	/// </summary>
	protected override void DoStateTransition(SelectionState state, bool instant)
	{
		if (state != _previousState)
		{
			switch (state)
			{
			case UnityEngine.UI.Selectable.SelectionState.Pressed:
			{
				// Recording the press time, resetting the animation and offsetting the highlight
				// all depend on a non-empty down sound; the content offset below does not.
				if(!onButtonDownSound.Equals(string.Empty))
				{
					PlayButtonDownSound();
					ResetAnimation();
					OffsetHighlight();
				}
				OffsetContent();
			}
			break;
			case UnityEngine.UI.Selectable.SelectionState.Highlighted:
			{
				// The offsets are undone and the up sound is played only when the button leaves
				// Pressed; arriving from Normal just shows the highlight.
				if(_previousState == UnityEngine.UI.Selectable.SelectionState.Pressed)
				{
					UnOffsetHighlight();
					if(!onButtonUpSound.Equals(string.Empty))
					{
						StartCoroutine(PlayButtonUpSound());
					}
					UnOffsetContent();
				}
				Highlight();
			}
			break;
			case UnityEngine.UI.Selectable.SelectionState.Normal:
			{
				if(_previousState == UnityEngine.UI.Selectable.SelectionState.Pressed)
				{
					UnOffsetHighlight();
					if(!onButtonUpSound.Equals(string.Empty))
					{
						StartCoroutine(PlayButtonUpSound());
					}
					UnOffsetContent();
				}
				UnHighlight();
			}
			break;
			case UnityEngine.UI.Selectable.SelectionState.Disabled:
				break;
			}
		}
		_previousState = state;
		base.DoStateTransition(state, instant);
	}

	/// <summary>
	/// Waits for whatever is left of 0.15 s since the down sound. Released after 0.05 s, it waits
	/// 0.10 s; after 0.2 s, it plays at once.
	/// </summary>
	private IEnumerator PlayButtonUpSound()
	{
		float timeSinceDownPress = Time.realtimeSinceStartup - _downPressTime;
		float waitTime = 0.15f - timeSinceDownPress;
		if(waitTime > 0.0f)
		{
			yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(waitTime));
		}
		AudioManager.Instance.FXPlayOneShot(onButtonUpSound, true);
	}

	private void PlayButtonDownSound()
	{
		AudioManager.Instance.FXPlayOneShot(onButtonDownSound, true);
		_downPressTime = Time.realtimeSinceStartup;
	}

	private void OffsetHighlight()
	{
		if(_highlightTransform != null)
		{
			_currentOffset = onBtnDownHighlightOffset;
		}
	}

	private void UnOffsetHighlight()
	{
		if(_highlightTransform != null)
		{
			_currentOffset = Vector2.zero;
		}
	}

	private void Highlight()
	{
		if(highlightImageObj != null)
		{
			highlightImageObj.SetActive(true);
		}
	}

	private void ResetAnimation()
	{
		if(highlightImageObj != null)
		{
			highlightImageObj.GetComponent<Animator>().SetTrigger("Reset");
		}
	}

	private void UnHighlight()
	{
		if(highlightImageObj != null)
		{
			highlightImageObj.SetActive(false);
		}
	}

	private void OffsetContent()
	{
		if(buttonContent != null)
		{
			buttonContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(_originalContentPosition.x + contentOffset.x, _originalContentPosition.y + contentOffset.y);
		}
	}

	private void UnOffsetContent()
	{
		if(buttonContent != null)
		{
			buttonContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(_originalContentPosition.x, _originalContentPosition.y);
		}
	}

	/// <summary>
	/// Implementing the drag interfaces makes the event system deliver drags that start on this
	/// button here, instead of to an ancestor such as a scroll view.
	/// </summary>
	public void OnDrag (PointerEventData eventData)
	{
	}

	public void OnEndDrag (PointerEventData eventData)
	{
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
	}
}
