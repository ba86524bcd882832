/*
 * A Football subtype that explodes after a countdown begun at launch. OnLaunchBall plays a sound
 * and calls DeathAfterTime, which starts the DieAfterTimer coroutine. That coroutine finds the
 * renderer and trail for the ball type once, sets a starting colour, then shrinks the timer in
 * steps and recolours the ball through ColorBall before exploding and destroying it. The remaining
 * members forward to Football or adjust sorting order.
 */
using UnityEngine;
using System.Collections;

public class SuddenDeathBall : Football
{
    private float SuddenDeathTimer;
    private float MaxTimer;
    private SpriteRenderer ChildRenderer;
    private bool flipFlop;
    private TrailRenderer trail;

    /// <summary>
    /// Start, Update, OnEnable and OnDisable only call Football's versions, so the base behaviour
    /// still runs for this subtype.
    /// </summary>
    void Start() {
        base.Start();
    }

    void Update () {
        base.Update();
    }

    void OnEnable () {
        base.OnEnable();
    }

    void OnDisable() {
        base.OnDisable();
    }

    void OnDestroy()
    {
        StopCoroutine(DieAfterTimer());
    }

    /// <summary>
    /// MaxTimer keeps the starting time so ColorBall can receive the remaining fraction.
    /// </summary>
    public void DeathAfterTime(float time) {
        SuddenDeathTimer = time;
        MaxTimer = time;

        StartCoroutine(DieAfterTimer());
    }

    private IEnumerator DieAfterTimer() {
        // Classic and basketball variants draw on their first child's SpriteRenderer, while puck
        // and American football variants use the root's. In lightWeight mode the trail object is
        // switched off and later trail colour writes are skipped.
        if (ChildRenderer == null) {
            if (_BallType == BallType.SuddenDeath) {
                ChildRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
            } else if (_BallType == BallType.PuckSuddenDeath) {
                ChildRenderer = GetComponent<SpriteRenderer>();
                trail = GetComponentInChildren<TrailRenderer>();

                if (lightWeight) {
                    trail.gameObject.SetActive(false);
                }
            }
            else if (_BallType == BallType.AmericanFootballSuddenDeath)
            {
                ChildRenderer = GetComponent<SpriteRenderer>();
                trail = GetComponentInChildren<TrailRenderer>();

                if (lightWeight)
                {
                    trail.gameObject.SetActive(false);
                }
            }
            else if (_BallType == BallType.BasketballSuddenDeath)
            {
                ChildRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
                trail = GetComponentInChildren<TrailRenderer>();

                if (lightWeight)
                {
                    trail.gameObject.SetActive(false);
                }
            }
        }

        // Sets each variant's starting colour before the countdown.
        if (_BallType == BallType.SuddenDeath) {
            ChildRenderer.color = new Color(1.0f, 187.0f / 255, 0.0f);
        } else if (_BallType == BallType.PuckSuddenDeath) {
            ChildRenderer.color = new Color(229.0f / 255, 168.0f / 255, 1f);

            if (!lightWeight) {
                trail.material.SetColor("_Color", new Color(229.0f / 255, 168.0f / 255, 1f));
            }
        }
        else if (_BallType == BallType.AmericanFootballSuddenDeath)
        {
            ChildRenderer.color = new Color(229.0f / 255, 168.0f / 255, 1f);

            if (!lightWeight)
            {
                trail.material.SetColor("_Color", new Color(229.0f / 255, 168.0f / 255, 1f));
            }
        }
        else if (_BallType == BallType.BasketballSuddenDeath)
        {
            ChildRenderer.color = new Color(1f, 1f, 1f);

            if (!lightWeight)
            {
                trail.material.SetColor("_Color", new Color(1f, 1f, 1f));
            }
        }

        // Time is counted down by the nominal wait lengths, not measured. Starting at 8, nineteen
        // 0.4 s steps reach about 0.4, then 0.05 s steps run it out, and colouring stops once
        // fewer than 0.2 s remain.
        while (SuddenDeathTimer > 0) {
            if (SuddenDeathTimer >= 0.2f) {
                ColorBall(SuddenDeathTimer / MaxTimer);
            }

            if (SuddenDeathTimer < 0.5f) {
                SuddenDeathTimer -= 0.05f;
                yield return new WaitForSeconds(0.05f);
            } else {
                SuddenDeathTimer -= 0.4f;
                yield return new WaitForSeconds(0.4f);
            }
        }

        // Explodes with force 5000 before removing the ball.
        GetComponent<BallExplosion>().Explode(5000f);

        Destroy(gameObject);
    }

    /// <summary>
    /// fraction is the remaining time over MaxTimer, from 1 down toward 0.
    /// </summary>
    private void ColorBall(float fraction) {
        Color color = ChildRenderer.color;
        // Below 0.2 s remaining, each call toggles flipFlop and alternates between two colours per
        // type.
        if (SuddenDeathTimer < 0.2f) {
            flipFlop = !flipFlop;

            if (flipFlop) {
                if (_BallType == BallType.SuddenDeath) {
                    color = Color.white;
                }

                if (_BallType == BallType.PuckSuddenDeath) {
                    color = Color.black;
                }

                if (_BallType == BallType.AmericanFootballSuddenDeath)
                {
                    color = Color.white;
                }

                if (_BallType == BallType.BasketballSuddenDeath)
                {
                    color = Color.white;
                }
            } else {
                if (_BallType == BallType.SuddenDeath) {
                    color = Color.red;
                }

                if (_BallType == BallType.PuckSuddenDeath) {
                    color = new Color(255.0f / 255, 88.0f / 255, 111.0f / 255);

                    if (!lightWeight) {
                        trail.material.SetColor("_Color", new Color(255.0f / 255, 88.0f / 255, 111.0f / 255));
                    }
                }

                if (_BallType == BallType.AmericanFootballSuddenDeath)
                {
                    color = new Color(255.0f / 255, 88.0f / 255, 111.0f / 255);

                    if (!lightWeight)
                    {
                        trail.material.SetColor("_Color", new Color(255.0f / 255, 88.0f / 255, 111.0f / 255));
                    }
                }

                if (_BallType == BallType.BasketballSuddenDeath)
                {
                    color = new Color(255.0f / 255, 156.0f / 255, 51.0f / 255);

                    if (!lightWeight)
                    {
                        trail.material.SetColor("_Color", new Color(255.0f / 255, 156.0f / 255, 51.0f / 255));
                    }
                }
            }
        }
        else {
            // Linear fades. For the classic variant, green runs from 187/255 at fraction 1 to
            // about 93.5/255 at 0.5. The puck's green runs from 168/255 down to 88/255.
            if (_BallType == BallType.SuddenDeath) {
                color = new Color(1.0f, fraction * 187.0f / 255, 0.0f);
            } else if (_BallType == BallType.PuckSuddenDeath) {
                color = new Color(1.0f, (80.0f * fraction + 88.0f) / 255, (144.0f * fraction + 111.0f) / 255);
                if (!lightWeight) {
                    trail.material.SetColor("_Color", new Color(1.0f, (80.0f * fraction + 88.0f) / 255, (144.0f * fraction + 111.0f) / 255));
                }
            }
            else if (_BallType == BallType.BasketballSuddenDeath)
            {
                color = new Color(1.0f, (99.0f * fraction + 156.0f) / 255, (204.0f * fraction + 51.0f) / 255);
                if (!lightWeight)
                {
                    trail.material.SetColor("_Color", new Color(1.0f, (80.0f * fraction + 88.0f) / 255, (144.0f * fraction + 111.0f) / 255));
                }
            }
            else if (_BallType == BallType.AmericanFootballSuddenDeath)
            {
                color = new Color(1.0f, fraction * 187.0f / 255, 0.0f);
                if (!lightWeight)
                {
                    trail.material.SetColor("_Color", new Color(1.0f, (80.0f * fraction + 88.0f) / 255, (144.0f * fraction + 111.0f) / 255));
                }
            }
        }

        ChildRenderer.color = color;
    }

    public override void SetSortingOrder(int sortingOrder)
    {
        // The classic variant's child is drawn one order below the root.
        if (_BallType == BallType.SuddenDeath) {
            transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = sortingOrder - 1;
        }

        GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
    }

    public override void OnLaunchBall()
    {
        SingletonBase<AudioManager>.Instance.FXPlayOneShot("launch_of_sudden_death_balls", 0.75f);
        // The int overload excludes the maximum, giving a whole-second fuse of 8 to 14 seconds.
        DeathAfterTime(Random.Range(8, 15));
    }

    public override void LightWeight()
    {
        base.LightWeight();
    }
}
