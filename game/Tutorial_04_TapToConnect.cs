/*
 * Drives the tap-to-connect tutorial step. A field click records the move, rotates the playground
 * and spawns a particle on the placed ball. It also lights up each other red ball with its lens
 * flare and a particle of its own, then fades the step out. FadeOutFinished hides the playground,
 * shows the next panel and plays the flare.
 */
using UnityEngine;

public class Tutorial_04_TapToConnect : MonoBehaviour
{
    public OrbitCamera MainCamera;
    public GameObject MyPlayground;
    public GameObject NextPanel;
    public Animation FlareAnimation;
    public Animation PlaygroundRotateAnim;
    public GameObject BallToPlace;
    public GameObject[] OtherRedBalls;
    public GameObject ParticlePrefab;

    Vector3 m_StartPosition;

    void Start()
    {
        if (MainCamera != null)
        {
            m_StartPosition = MainCamera.transform.position;
        }
        if (MyPlayground != null)
        {
            MyPlayground.SetActiveRecursively(true);
        }
        if (PlaygroundRotateAnim != null)
        {
            PlaygroundRotateAnim.Stop();
        }
    }

    void OnFieldClicked()
    {
		Achievements.OnFieldSet();

        if (PlaygroundRotateAnim != null)
        {
            PlaygroundRotateAnim.Play("Playground_Summary_Rotate");
        }
        if (BallToPlace != null && ParticlePrefab != null)
        {
            GameObject particle = Instantiate(ParticlePrefab, BallToPlace.transform.position, BallToPlace.transform.rotation) as GameObject;
            particle.transform.parent = BallToPlace.transform;
        }
        // Null entries in OtherRedBalls are skipped. A missing LensFlare or ParticlePrefab skips
        // only that effect for the ball.
        if (OtherRedBalls != null)
        {
            for (int i = 0; i < OtherRedBalls.Length; i++)
            {
                GameObject ball = OtherRedBalls[i];
                if (ball != null)
                {
                    LensFlare flare = ball.GetComponent<LensFlare>();
                    if (flare != null)
                    {
                        flare.enabled = true;
                    }
                    if (ParticlePrefab != null)
                    {
                        GameObject particle = Instantiate(ParticlePrefab, ball.transform.position, ball.transform.rotation) as GameObject;
                        particle.transform.parent = ball.transform;
                        // Audio is disabled on these extra particles, while the particle on
                        // BallToPlace keeps its audio, so several balls lighting at once do not
                        // each play the sound.
                        particle.audio.enabled = false;
                    }
                }
            }
        }
        TweenColor[] tweens = GetComponentsInChildren<TweenColor>();
        if (tweens != null && tweens.Length > 0)
        {
            for (int i = 0; i < tweens.Length; i++)
            {
                TweenColor tween = tweens[i];
                // Tweens already running are left alone and only idle ones are started.
                if (!tween.enabled)
                {
                    tween.Play(true);
                }
            }
        }
        else
        {
            FadeOutFinished();
        }
    }

    void FadeOutFinished()
    {
        if (MyPlayground != null)
        {
            MyPlayground.SetActiveRecursively(false);
        }
        if (NextPanel != null)
        {
            NextPanel.SetActiveRecursively(true);
        }
        if (FlareAnimation != null)
        {
            FlareAnimation.Play("Blend_Flare");
        }
    }

}
