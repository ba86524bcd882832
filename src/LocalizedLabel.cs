/*
 * Shows the localized string for a key on this object's Text, picks a font by flag, and redraws
 * whenever the key is set or the language changes.
 */
using System.Text;

using UnityEngine;
using UnityEngine.UI;

public class LocalizedLabel : MonoBehaviour
{
  public string localizationKey;
	public bool UseFreshmanFont;
	public bool UseAlternativeFont;
	public bool ForceNormalFont;
  
  /// <summary>
  /// Assigned in Start; SetText does nothing until then, and Start's own call applies any key that
  /// was set earlier.
  /// </summary>
  LocalizationManager _lman;
  string[] localizationReplaceStrings;
  Text _text;
	// Use this for initialization
	void Start ()
	{
    _lman = LocalizationManager.Instance;
    _text = gameObject.GetComponent<Text>();
    SetText();
	}

  void OnEnable()
  {
    // Subscribed only while enabled, so disabled labels skip language updates.
    LocalizationManager.LanguageChanged += SetText;
  }

  void OnDisable()
  {
    LocalizationManager.LanguageChanged -= SetText;
  }

  public void SetKey(string key)
  {
    localizationKey = key;
    localizationReplaceStrings = null;
    SetText();
  }

  public void SetKey(string key, params string[] localizationReplaceStrings)
  {
    localizationKey = key;
    this.localizationReplaceStrings = localizationReplaceStrings;
    SetText();
  }

  void SetText()
  {
    if(_lman == null)
    {
      return;
    }
    // The font flags are checked in order and the first true one wins; if none is set, the current
    // language's font is used.
    if(UseFreshmanFont)
    {
      _text.font = _lman.GetFreshmanFont();
    }
    else if(UseAlternativeFont)
    {
      _text.font = _lman.GetFallBackFont();
    }
		else if(ForceNormalFont)
		{
      _text.font = _lman.GetNormalFont();
		}
    else
    {
      _text.font = _lman.GetCurrentFontFamily();
    }
    
    // Format arguments select the formatted lookup; the one-argument SetKey clears them.
    if(localizationReplaceStrings != null)
    {
      _text.text = _lman.GetFormattedString(localizationKey, localizationReplaceStrings);
    }
    else
    {
      _text.text = _lman.GetString(localizationKey);
    }
  }
}
