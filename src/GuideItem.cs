/*
 * On each enable, hides this guide if the player has already seen guideName. With
 * hideAutomatically set, it also records the name, so the guide shows only on its first enable.
 */
using System;
using UnityEngine;

public class GuideItem : MonoBehaviour {

    public string guideName = string.Empty;
    public bool hideAutomatically = false;

    private void OnEnable () {
        
        if(SingletonBase<GameManager>.Instance.PlayerData.seenGuideItems.Contains(guideName))
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive (true);
        }

        if(hideAutomatically)
        {
            SingletonBase<GameManager>.Instance.PlayerData.seenGuideItems.Add(guideName);
        }
    }
}
