/*
 * Contains only a constructor and an empty FetchCloudSave, so calling either has no effect.
 */
using UnityEngine;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;

public class SaveGameManager
{
    public SaveGameManager()
    {

    }


    public void FetchCloudSave()
    {
    }
}
