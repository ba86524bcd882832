/*
 * Writes the save data and bundle versions into a Text at start and removes the object outside
 * debug builds. It then appends the store version once the game manager reports a non-empty one.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionNumberLabel : MonoBehaviour
{
    bool addedStore = false;

    void Start()
    {
        GetComponent<Text>().text = "Versions: \nPlayerData: " + SingletonBase<GameManager>.Instance.PlayerData.saveVersion+"\nBundle: "+CurrentBundleVersion.version + "\nStore: ";
        if (!UnityEngine.Debug.isDebugBuild)
            Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (addedStore == false && SingletonBase<GameManager>.Instance.daStoreInfo.currentStoreVersion != null && SingletonBase<GameManager>.Instance.daStoreInfo.currentStoreVersion != string.Empty)
        {
            GetComponent<Text>().text = GetComponent<Text>().text + SingletonBase<GameManager>.Instance.daStoreInfo.currentStoreVersion;
            // The flag keeps the store version from being appended again on later frames.
            addedStore = true;
        }
    }
}
