using UnityEngine;
using UnityEngine.UI;

public class InactivateAfterDelay : MonoBehaviour
{

    public float lifeTime;
    public AnimationCurve fade;

    private float timer;

    private Vector3 origPosition;

    // Cached components
    private Text _text;
    private CircleOutline _outline;

    // These need to be manually set

    public Shadow _shadow;

    private void Awake()
    {
        // Recorded once and restored on every enable, so a reused object starts from the same
        // place.
        this.origPosition = this.transform.position;

        // Save component references
        this._text = this.GetComponent<Text>();
        this._outline = this.GetComponent<CircleOutline>();
    }

    void OnEnable()
    {
        timer = 0;
        transform.position = origPosition;
        SetGraphicsAlpha(1);
    }

    private void Update()
    {
        // Unscaled delta time keeps lifeTime in real seconds. At timeScale 0.5, a lifeTime of 2
        // still takes 2 seconds.
        timer += Time.unscaledDeltaTime;

        // The fade curve is sampled over 0 to 1 across lifeTime.
        SetGraphicsAlpha(fade.Evaluate(timer / lifeTime));

        if (timer >= lifeTime)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only the Text colour's alpha changes.
    /// </summary>
    private void SetGraphicsAlpha(float alpha)
    {
        alpha = Mathf.Clamp01(alpha);

        Color tC = this._text.color;
        this._text.color = new Color(tC.r, tC.g, tC.b, alpha);
    }
}
