/*
 * Fills a ladder car entry with its stars and type, then replaces the static car image with a
 * thumbnail object from the game manager, parented under this entry and returned to the caller.
 */
using UnityEngine;
using UnityEngine.UI;

public class LadderCar : MonoBehaviour
{
	public Image CarImage;

	public Text Stars;

	public int StarAmount;

	public int carType;

	public GameObject carThumbnail;

	public GameObject Initialize(Sprite CarSprite, int Stars, int carType, int carId, bool blue, int ai = 0)
	{
		CarImage.sprite = CarSprite;
		CarImage.SetNativeSize();
		StarAmount = Stars;
		this.Stars.text = Stars.ToString();
		this.carType = carType;
		carThumbnail = SingletonBase<GameManager>.Instance.GetThumbnail(carId, blue, ai);
		carThumbnail.transform.parent = base.gameObject.transform;
		CarImage.gameObject.SetActive(false);
		return carThumbnail;
	}
}
