/*
 * Opens a given URL through Unity, for binding to UI events.
 */
using System;
using UnityEngine;

public class CreditsButton: MonoBehaviour
{
    public void OpenURL(String url){
        Application.OpenURL(url);
    }
}
