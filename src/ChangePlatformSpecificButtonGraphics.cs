using UnityEngine;
using UnityEngine.UI;

public class ChangePlatformSpecificButtonGraphics : MonoBehaviour {
    
	public string iosButtonUpSpriteName = string.Empty;
	public string iosButtonDownSpriteName = string.Empty;
    public string androidButtonUpSpriteName = string.Empty;
	public string androidButtonDownSpriteName = string.Empty;

    void Start() {
		Button _button = GetComponent<Button>();
		Image _image = GetComponent<Image>();


		SpriteState _spriteState = new SpriteState();
		#if UNITY_ANDROID
		_image.sprite = AssetManager.Instance.GetSprite(androidButtonUpSpriteName);
		_spriteState.pressedSprite = AssetManager.Instance.GetSprite(androidButtonDownSpriteName);
		_button.spriteState = _spriteState;
		#endif

		#if UNITY_IOS
		_image.sprite = AssetManager.Instance.GetSprite(iosButtonUpSpriteName);
		_spriteState.pressedSprite = AssetManager.Instance.GetSprite(iosButtonDownSpriteName);
		_button.spriteState = _spriteState;
		#endif
    }
}
