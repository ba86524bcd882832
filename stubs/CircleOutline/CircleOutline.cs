// Stand-in of the CircleOutline UI effect (a third-party text outline): not the effect. A plain holder
// of its colour; nothing is drawn. The default colour is the engine's shadow/outline default.
using UnityEngine;

public class CircleOutline : MonoBehaviour
{
    [SerializeField]
    Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

    public Color effectColor
    {
        get { return m_EffectColor; }
        set { m_EffectColor = value; }
    }
}
