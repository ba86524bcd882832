/*
 * Shows today's day of the month in two digits, from device time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class DateLabel : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Text text = GetComponent<Text> ();
		text.text = DateTime.Now.ToString ("dd");
	}
}
