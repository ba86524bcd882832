/*
 * Makes a UI element pulse. Each IncreaseSize call grows a size factor, and every frame the factor
 * shrinks at a steady real-time rate, is clamped between minSize and maxSize, and is applied as a
 * multiple of the starting rect size.
 */
using UnityEngine;

public class CoinSize : MonoBehaviour
{
    public float minSize = 1;
    public float maxSize = 2;
    public float sizeIncreasePerCoin = 0.1f;
    public float sizeDecreasePerSecond = 1;

    private RectTransform _transform;
    private Vector2 _origSize;
    private float _size = 1;
    
    // Use this for initialization
	private void Start ()
    {
        _transform = GetComponent<RectTransform>();
        _size = minSize;
        _origSize = _transform.rect.size;
    }
	
	// Update is called once per frame
	private void Update ()
    {
        _size -= sizeDecreasePerSecond * Time.unscaledDeltaTime;
        _size = Mathf.Clamp(_size,minSize,maxSize);

        _transform.sizeDelta = _origSize * _size;
    }

    public void IncreaseSize()
    {
        _size += sizeIncreasePerCoin;
    }
}
