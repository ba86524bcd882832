/*
 * Text that takes the current language's font family once, at Start.
 */
using UnityEngine.UI;

public class LocalizedText : Text
{
	protected override void Start()
	{
		base.Start();
		
		this.font = LocalizationManager.Instance.GetCurrentFontFamily();
	}
}
