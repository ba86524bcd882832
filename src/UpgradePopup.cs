/*
 * Shows a popup that holds a thumbnail object near a target and toggles per upgrade name. Each
 * call destroys the thumbnail held before. A call that repeats the shown upgrade returns false and
 * clears shownUpgrade, so the next call with that upgrade shows it again. Disabling the popup
 * destroys the held thumbnail.
 */
using UnityEngine;

public class UpgradePopup : MonoBehaviour {

    private GameObject thumbnail;
    public string shownUpgrade = string.Empty;

    public bool Initialize(GameObject target, GameObject thumbnail, string upgrade)
    {
        if (this.thumbnail != null)
        {
            Destroy(this.thumbnail);
        }
        if (shownUpgrade == upgrade)
        {
            shownUpgrade = string.Empty;
            return false;
        }

        shownUpgrade = upgrade;
        Vector3 pos = target.transform.position;
        pos.y += 30;
        pos.x += 5;
        transform.position = pos;
        gameObject.SetActive(true);
        this.thumbnail = thumbnail;
        thumbnail.transform.SetParent(gameObject.transform);
        thumbnail.transform.localPosition = new Vector3(0, 0, 0);
        // After 0.1 seconds, Flash pulses every PulseWhite below the thumbnail; a thumbnail
        // destroyed in the meantime compares equal to null and is skipped.
        Invoke("Flash", 0.1f);

        return true;
    }

    public void OnDisable()
    {
        Destroy(thumbnail);
    }

    private void Flash()
    {
        if (thumbnail != null)
        {
            Flash(thumbnail.transform);
        }
    }

    private void Flash(Transform ob)
    {
        // Recurses depth-first into each child before flashing that child; the transform passed in
        // is never checked itself.
        foreach (Transform child in ob)
        {
            if (child.childCount > 0)
            {
                Flash(child);
            }
            var Pulse = child.GetComponent<PulseWhite>();
            if (Pulse != null)
            {
                Pulse.Flash();
            }
        }
    }
}
