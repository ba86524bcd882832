/*
 * When a ball and a launcher are set, queues that ball once and waits two seconds. Then, if a
 * target is set, it starts the launcher's sudden death at the target and queues a new copy of the
 * ball every shootingFreq seconds, with no end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TestMonoBehaviour : MonoBehaviour
{
    public GameObject Ball;
    public GameObject BallLauncher;
    public GameObject Target;
    public float shootingFreq = 2;

    // Use this for initialization
    void Start()
    {
        if (Ball != null && BallLauncher != null)
            StartCoroutine(ShootBall());
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator ShootBall()
    {
        while (true)
        {
            BallLauncher.GetComponent<BallLauncher>().AddToLaunchQueue(Ball);
            yield return new WaitForSeconds(2);
            // The break makes the first loop run exactly once.
            break;
        }
        if (Target != null)
        {
            BallLauncher.GetComponent<BallLauncher>().SuddenDeathStart(Target.transform.position);
            while (true)
            {
                BallLauncher.GetComponent<BallLauncher>().AddToLaunchQueue(Instantiate(Ball));
                yield return new WaitForSeconds(shootingFreq);
            }
        }
    }
}
