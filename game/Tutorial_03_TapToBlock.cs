/*
 * Drives the tap-to-block tutorial step. It mirrors the tap-to-place step: on start the playground
 * is shown and its rotation held, and a field click records the move, spawns a particle on the
 * ball, rotates the playground and fades out. FadeOutFinished then swaps to the next panel and
 * plays the flare.
 */
using UnityEngine;

public class Tutorial_03_TapToBlock : MonoBehaviour
{
    public OrbitCamera MainCamera;
    public GameObject MyPlayground;
    public GameObject NextPanel;
    public Animation FlareAnimation;
    public Animation PlaygroundRotateAnim;
    public GameObject BallToPlace;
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
		// No AchievementGranted handler is attached here, so grants from this tap produce no popup
		// in this step.
		Achievements.OnFieldSet();

        if (BallToPlace != null && ParticlePrefab != null)
        {
            GameObject particle = Instantiate(ParticlePrefab, BallToPlace.transform.position, BallToPlace.transform.rotation) as GameObject;
            particle.transform.parent = BallToPlace.transform;
        }
        if (PlaygroundRotateAnim != null)
        {
            PlaygroundRotateAnim.Play("Playground_Summary_Rotate");
        }
        TweenColor[] tweens = GetComponentsInChildren<TweenColor>();
        // When the object has no TweenColor children, FadeOutFinished is called directly instead
        // of waiting for a fade.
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
