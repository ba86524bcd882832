/*
 * Sets the attached orthographic camera's size once at startup so the view spans the level's full
 * width. It then caps that size so the view is never taller than the level.
 */
using UnityEngine;
using Utils;

public class CameraResizer : MonoBehaviour {

	private float editorAspectRatio;

	private void Start () {
		ResizeCamera();
	}

	private void Update () {
	}

	/// <summary>
	/// The result equals half the level width divided by the aspect ratio. For example, size 5 at
	/// aspect 2 gives a half-width of 10, and a half level width of 20 gives 5 / (10 / 20) = 10.
	/// This is then clamped to half the level height.
	/// </summary>
	public float TargetOrthoHeight() {
		Camera mainCamera = this.GetComponent<Camera>();
		float halfLevelWidth = GlobalConstants.LevelWidthInPixels / 2;
		float currentAspectRatio = (float)Screen.width / (float)Screen.height;
		float cameraWidth = mainCamera.orthographicSize * currentAspectRatio;
	
		float targetOrthoHeight = mainCamera.orthographicSize / (cameraWidth / halfLevelWidth);

		if (targetOrthoHeight * 2 > GlobalConstants.LevelHeightInPixels) {
			targetOrthoHeight = GlobalConstants.LevelHeightInPixels / 2;
		} 

		return targetOrthoHeight;
	}

	private void ResizeCamera () {
		this.GetComponent<Camera> ().orthographicSize = TargetOrthoHeight ();
	}
}
