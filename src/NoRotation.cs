/*
 * Each frame clears the world z rotation, keeping x and y.
 */
using UnityEngine;

public class NoRotation : MonoBehaviour 
{
    void Update()
    {
        Vector3 newRot = transform.rotation.eulerAngles;
        newRot.z = 0;
        transform.rotation = Quaternion.Euler(newRot);
    }

}
