/*
 * Empty base MonoBehaviour whose overridable Awake and Start do nothing.
 */
using UnityEngine;

public class ScrollViewItem : MonoBehaviour
{
	protected virtual void Awake()
	{
	}
	protected virtual void Start()
	{
	}
}
