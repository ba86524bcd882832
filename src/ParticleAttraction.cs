/*
 * Pulls every live particle of the attached system toward the centre of a target UI rect, speeding
 * up as the particle ages, and removes particles when they arrive. The target offset is relative
 * to this object's position and is computed only at Start, UpdateTarget and
 * RestoreDefaultPosition, so it must be recalculated after either object moves. When coinImage is
 * set, each arriving particle grows its CoinSize.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleAttraction : MonoBehaviour
{
    public Transform target;
    public RectTransform coinImage;

    private CoinSize _coinSize;
    private ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[1000];
    private Vector3 _targetPosition;
    private ParticleSystem _particleSystem;
    private Vector3 _direction;
    private Vector3 _movement;
    private float _particleTotalLifetime;
    private Vector3 _defaultPosition;
    private float _maxSpeed = 12f;

    public void RestoreDefaultPosition()
    {
        CalculateTargetPosition();
    }

    void Start()
    {
        if(coinImage != null)
        {
            _coinSize = coinImage.GetComponent<CoinSize>();
        }

        _defaultPosition = transform.position;

        _particleSystem = GetComponent<ParticleSystem>();
        _particleTotalLifetime = _particleSystem.startLifetime;
        CalculateTargetPosition();
    }

    private Vector2 WorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 position)
    {
        Vector2 temp = camera.WorldToViewportPoint(position);
        temp.x *= canvas.sizeDelta.x;
        temp.y *= canvas.sizeDelta.y;
        temp.x -= canvas.sizeDelta.x * canvas.pivot.x;
        temp.y -= canvas.sizeDelta.y * canvas.pivot.y;

        return temp;
    }

    private void CalculateTargetPosition()
    {
        var targetPosition = target.GetComponent<RectTransform>().rect.center;
        // rect.center is in the target's local space. TransformPoint converts it to world space,
        // and subtracting this object's position and dropping z gives the point that particle
        // positions are measured against.
        _targetPosition = target.GetComponent<RectTransform>().TransformPoint(targetPosition);
        _targetPosition -= transform.position;
        _targetPosition.z = 0;
    }

    public void UpdateTarget()
    {
        CalculateTargetPosition();
    }

    void Update()
    {
        // A new array sized to the current count is allocated every frame, and only the alive
        // entries are written back.
        _particles = new ParticleSystem.Particle[_particleSystem.particleCount];
        var numParticlesAlive = _particleSystem.GetParticles(_particles);

        // Change only the particles that are alive
        for (int i = 0; i < numParticlesAlive; i++)
        {
            ParticleSystem.Particle particle = _particles[i];
            _direction = (_targetPosition - particle.position).normalized;
            // Speed grows with age: total lifetime minus remaining lifetime, less 0.15, times 70
            // and the frame time, clamped to 0 to 12. With a lifetime of 2, remaining 1 and a 0.02
            // s frame, that gives 0.85*70*0.02 = 1.19 units.
            float attractionSpeed = Mathf.Clamp(Time.deltaTime * (_particleTotalLifetime - particle.remainingLifetime + -0.15f) * 70, 0, _maxSpeed);
            _movement = _direction * attractionSpeed;
            float distanceFromTarget = Vector3.Distance(_targetPosition,particle.position);

            // If this frame's step would reach the target or pass it, the particle is placed on
            // the target instead.
            if(_movement.magnitude < distanceFromTarget)
            {
                particle.position += _movement;
            }
            else
            {
                particle.position = _targetPosition;
                particle.velocity = Vector3.zero;
                // Subtracting 999 pushes the remaining lifetime below zero, so the system drops
                // the particle.
                particle.remainingLifetime -= 999;

                if (coinImage != null)
                {
                    _coinSize.IncreaseSize();
                }
            }

            _particles[i] = particle;
        }
        _particleSystem.SetParticles(_particles, numParticlesAlive);
    }
}
