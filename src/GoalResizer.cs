/*
 * Resizes a goal by repositioning and rescaling the named children of its first child: Goal1,
 * Goal2, Top, Middle, HockeyTop and HockeyMiddle. ResizeGoal applies a size at once. StartResizer
 * sets a target and step and runs Resizer, which moves CurrentSize toward NewSize by one step per
 * frame and lays out the children for each intermediate size. With ContinuousResize set, the
 * coroutine keeps running after the target is reached, so later changes to NewSize are followed
 * without another StartResizer call.
 */
using UnityEngine;
using System.Collections;

public class GoalResizer: MonoBehaviour {

	public float CurrentSize;
	public float NewSize;
	public bool ContinuousResize;

	private GameObject goal;
	private Vector3 position;
	private GameObject child;
	private Vector2 vsize;
	private Vector3 scale;

	/// <summary>
	/// Amount CurrentSize moves per frame in Resizer; StartResizer overwrites it.
	/// </summary>
	private float step = 1;	//Steps of resizing

	private int _height_up = 33; 		//Goal's up hitbox is increased by 33
	private int _height_down = 33; 	//Goal's down hitbox is increased by 33

	private bool resize = true;

	//Resize step
	public void StartResizer(float size, float stepSize) {
		step = stepSize;
		NewSize = size;
		resize = true;

		StartCoroutine(Resizer());
	}

	//Resize instantly
	public void ResizeGoal(float size = 0) {
		// A size of 0 means use CurrentSize, so this method cannot lay out a zero size. For size
		// 10, Goal1 and Goal2 sit at y 5 with a collider height of 76. Top sits at 10, Middle and
		// HockeyMiddle are scaled to 11 in y, HockeyTop sits at 4 and HockeyMiddle at y -1.
		if(size == 0)
			size = CurrentSize;

		goal = transform.GetChild(0).gameObject;

		for(int i = 0;i < goal.transform.childCount;i++) {
			child = goal.transform.GetChild(i).gameObject;
			if(child.name == "Goal1" || child.name == "Goal2") {
				position = child.transform.localPosition;
				position.y = size / 2;
				child.transform.localPosition = position;

				vsize = child.GetComponent<BoxCollider2D>().size;
				vsize.y = size + _height_down + _height_up;
				child.GetComponent<BoxCollider2D>().size = vsize;
			} else if(child.name == "Top") {
				position = child.transform.localPosition;
				position.y = size;
				child.transform.localPosition = position;
			} else if(child.name == "Middle") {
				position = child.transform.localScale;
				position.y = size + 1;
				child.transform.localScale = position;
			} else if(child.name == "HockeyTop") {
				position = child.transform.localPosition;
				position.y = size - 6;
				child.transform.localPosition = position;
			} else if(child.name == "HockeyMiddle") {
				position = child.transform.localScale;
				position.y = size + 1;
				child.transform.localScale = position;

				position = child.transform.localPosition;
				// The cast truncates the half size: size 7 gives 3 - 6 = -3, not -2.5.
				position.y = (int)(size / 2) - 6;
				child.transform.localPosition = position;
			}
		}
	}

	IEnumerator Resizer() {
		while(resize) {
			// Applies the current size first and steps afterwards, and applies the final NewSize
			// as soon as it is reached.
			if(CurrentSize != NewSize) {
				goal = transform.GetChild(0).gameObject;

				for(int i = 0;i < goal.transform.childCount;i++) {
					child = goal.transform.GetChild(i).gameObject;
					if(child.name == "Goal1" || child.name == "Goal2") {
						position = child.transform.localPosition;
						position.y = CurrentSize / 2;
						child.transform.localPosition = position;

						vsize = child.GetComponent<BoxCollider2D>().size;
						vsize.y = CurrentSize + _height_down + _height_up;
						child.GetComponent<BoxCollider2D>().size = vsize;
					} else if(child.name == "Top") {
						position = child.transform.localPosition;
						position.y = CurrentSize;
						child.transform.localPosition = position;
					} else if(child.name == "Middle") {
						position = child.transform.localScale;
						position.y = CurrentSize + 1;
						child.transform.localScale = position;
					} else if(child.name == "HockeyTop") {
						position = child.transform.localPosition;
						position.y = CurrentSize - 6;
						child.transform.localPosition = position;
					} else if(child.name == "HockeyMiddle") {
						position = child.transform.localScale;
						position.y = CurrentSize + 1;
						child.transform.localScale = position;

						position = child.transform.localPosition;
						position.y = (int)(CurrentSize / 2) - 6;
						child.transform.localPosition = position;
					}
				}

				// With CurrentSize 10, NewSize 13 and step 2, frames lay out 10 and then 12. The
				// next step overshoots to 14 and is clamped to 13, and ResizeGoal(13) lays out the
				// final size on that same frame.
				if(CurrentSize < NewSize) {
					CurrentSize += step;

					if(CurrentSize > NewSize)
						CurrentSize = NewSize;
				} else {
					CurrentSize -= step;

					if(CurrentSize < NewSize)
						CurrentSize = NewSize;
				}

				if(CurrentSize == NewSize)
					ResizeGoal(CurrentSize);

				yield return null;
			} else {
				// Once the target is met the loop ends, unless ContinuousResize is set, in which
				// case it idles one frame at a time and picks up any new NewSize.
				if(!ContinuousResize)
					resize = false;
				
				yield return null;
			}
		}
	}
}
