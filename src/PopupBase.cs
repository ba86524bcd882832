using UnityEngine;

/// <summary>
/// Base of the popups. MenuHandler shows a popup by giving it a sorting order and activating it;
/// hiding deactivates it, and a popup shown that way reports its dismissal to the MenuHandler once
/// it is disabled (the handler then destroys it and shows the next queued one). Popups shown
/// elsewhere (in the game scene) are only deactivated, so they can be shown again.
/// </summary>
public class PopupBase : MonoBehaviour
{
	/// <summary>
	/// Set when MenuHandler gives the popup its sorting order, i.e. when it shows it.
	/// </summary>
	private bool _shownByMenuHandler;
	private Canvas _canvas;

	private MenuHandler _menuHandlerScript;
	/// <summary>
	/// The MenuHandler the popup is parented under. The search starts at the parent, so it also
	/// works while the popup itself is inactive.
	/// </summary>
	protected MenuHandler MenuHandlerScript
	{
		get
		{
			if (_menuHandlerScript == null && transform.parent != null)
			{
				_menuHandlerScript = transform.parent.GetComponentInParent<MenuHandler>();
			}
			return _menuHandlerScript;
		}
	}

	protected virtual void Awake()
	{
		_canvas = GetComponent<Canvas>();
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
		if (!_shownByMenuHandler)
		{
			return;
		}

		_shownByMenuHandler = false;
		if (MenuHandlerScript != null)
		{
			MenuHandlerScript.PopupDismissed(this);
		}
	}

	protected virtual void Update()
	{
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A popup with its own Canvas draws at that order above the screens; one without a Canvas is
	/// moved last among its siblings so it draws above them.
	/// </summary>
	public void SetSortingOrder(int sortingOrder)
	{
		_shownByMenuHandler = true;

		if (_canvas == null)
		{
			_canvas = GetComponent<Canvas>();
		}

		if (_canvas != null)
		{
			_canvas.overrideSorting = true;
			_canvas.sortingOrder = sortingOrder;
		}
		else
		{
			transform.SetAsLastSibling();
		}
	}
}
