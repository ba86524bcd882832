/*
 * Plain data holder for one replay video's link, title, uploader, ids and thumbnail texture.
 */
using UnityEngine;

public class ReplayVideo
{
	public string videoURL;
	public string title;
	public string userName;
	public string userId;
	public string videoId;
	public Texture thumbImage;
}
