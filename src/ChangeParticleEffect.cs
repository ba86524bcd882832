/*
 * For an object flipped on X, replaces the particle material with the Resources/Materials asset
 * that has the same name as the current one, but with Red in place of Blue.
 */
using UnityEngine;

public class ChangeParticleEffect : MonoBehaviour {

	void Start () {
		if(transform.localScale.x < 0)
		{
			ParticleSystemRenderer myRend = GetComponent<ParticleSystemRenderer>();
			string newName = myRend.material.name;
			newName = newName.Replace("Blue", "Red");
			newName = newName.Replace(" (Instance)", string.Empty);

			// A  new material is loaded.
			Material mat = Resources.Load<Material>("Materials/"+newName);
			myRend.material = mat;
		}
	}
}
