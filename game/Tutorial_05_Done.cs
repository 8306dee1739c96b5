/*
 * Runs the final tutorial screen as a timed slideshow. Every five seconds the next entry in Combos
 * is shown and the previous one hidden. After the last entry it fades out its child tweens, or
 * with none calls PanelFadeOutFinished, which starts the fade-to-black tween and the flare.
 */
using System;
using UnityEngine;

public class Tutorial_05_Done : MonoBehaviour
{
    private DateTime m_NextChange;
    private bool m_DoUpdate;
    private uint m_NextCombo;

    public GameObject[] Combos;
    public Animation FlareAnimation;
    public GameObject FadeToBlack;

    void Awake()
    {
        // The first combo appears five seconds after the object wakes.
        m_NextChange = DateTime.UtcNow.AddSeconds(5);
        m_DoUpdate = true;
    }

    void Update()
    {
        // m_DoUpdate goes false after the last combo, so the fade is triggered only once.
        if (m_DoUpdate && m_NextChange <= DateTime.UtcNow)
        {
            if (m_NextCombo < Combos.LongLength)
            {
                if (m_NextCombo > 0)
                {
                    Combos[m_NextCombo - 1].SetActiveRecursively(false);
                }
                Combos[m_NextCombo++].SetActiveRecursively(true);
                // The deadline advances from the previous deadline, not from now, so late frames
                // do not make the schedule drift. Example with three combos: combo 0 at 5 s, combo
                // 1 at 10 s, combo 2 at 15 s, fade at 20 s. The last combo stays visible.
                m_NextChange = m_NextChange.AddSeconds(5);
            }
            else
            {
                m_DoUpdate = false;
                TweenColor[] tweens = GetComponentsInChildren<TweenColor>();
                if (tweens != null && tweens.Length > 0)
                {
                    for (int i = 0; i < tweens.Length; i++)
                    {
                        TweenColor tween = tweens[i];
                        if (!tween.enabled)
                        {
                            tween.Play(true);
                        }
                    }
                }
                else
                {
                    PanelFadeOutFinished();
                }
            }
        }
    }

    void PanelFadeOutFinished()
    {
        if (FadeToBlack != null)
        {
            TweenColor tween = FadeToBlack.GetComponent<TweenColor>();
            if (tween != null)
            {
                tween.Play(true);
            }
        }
        if (FlareAnimation != null)
        {
            FlareAnimation.Play("Blend_Flare");
        }
    }

    void LoadMainMenu()
    {
        Application.LoadLevel("MainMenu");
    }

}
