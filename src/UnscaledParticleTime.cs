/*
 * When Time.timeScale drops below 0.95, this advances the particle system by real elapsed time
 * each frame, so its effects keep playing while the game is slowed or paused.
 */
using UnityEngine;

public class UnscaledParticleTime : MonoBehaviour
{
    private ParticleSystem _particleSystem;

    private void Start()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (Time.timeScale < 0.95f)
        {
            _particleSystem.Simulate(Time.unscaledDeltaTime,true,false);
        }
    }
}
