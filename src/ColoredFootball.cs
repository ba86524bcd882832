/*
 * A football whose main sprite and child sprite can be recoloured separately and whose trail can
 * be switched on or off. Its Unity message methods only call the base Football versions, which
 * keeps id setup and the sound timers working.
 */
using UnityEngine;

public class ColoredFootball : Football {

    public SpriteRenderer ChildRenderer;
    public TrailRenderer trail;

    // Use this for initialization
    void Start () {
        base.Start();
    }
	
    // Update is called once per frame
    void Update () {
        base.Update();
    }

    void OnEnable(){
        base.OnEnable();
    }

    void OnDisable()
    {
        base.OnDisable();
    }

    public void ColorBallMain( Color color )
    {
        GetComponent<SpriteRenderer>().color = color;
    }

    public void ColorBallSub( Color color )
    {
        ChildRenderer.color = color;
    }

    public void UseTrail( bool useTrail ){
        trail.enabled = useTrail;
    }

}
