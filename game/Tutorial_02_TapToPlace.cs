/*
 * Drives the tap-to-place tutorial step. On start it shows the playground and holds its rotation.
 * A field click records the move with Achievements and shows any achievement granted by it in a
 * popup panel. It then spawns a particle effect on the placed ball, rotates the playground and
 * fades the step out. FadeOutFinished hides the playground, shows the next panel and plays the
 * flare.
 */
using UnityEngine;

public class Tutorial_02_TapToPlace : MonoBehaviour
{
    public OrbitCamera MainCamera;
    public GameObject MyPlayground;
    public GameObject NextPanel;
    public Animation FlareAnimation;
    public Animation PlaygroundRotateAnim;
    public GameObject BallToPlace;
    public GameObject ParticlePrefab;
    public GameObject NewAchievementPanel;
    public GameObject NewAchievementPrefab;

    Vector3 m_StartPosition;

    /// <summary>
    /// The rotation animation is stopped here so it plays only after the player taps a field.
    /// </summary>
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
        // The handler is attached only around this one OnFieldSet call, so the popup appears only
        // for achievements granted by this tap, and later grants elsewhere do not reach this
        // object.
        Achievements.AchievementGranted += HandleAchievementGranted;
        Achievements.OnFieldSet();
        Achievements.AchievementGranted -= HandleAchievementGranted;

        if (BallToPlace != null && ParticlePrefab != null)
        {
            // The particle is parented to the ball so it moves with it.
            GameObject particle = Instantiate(ParticlePrefab, BallToPlace.transform.position, BallToPlace.transform.rotation) as GameObject;
            particle.transform.parent = BallToPlace.transform;
        }
        if (PlaygroundRotateAnim != null)
        {
            PlaygroundRotateAnim.Play("Playground_Summary_Rotate");
        }
        TweenColor[] tweens = GetComponentsInChildren<TweenColor>();
        if (tweens != null && tweens.Length > 0)
        {
            for (int i = 0; i < tweens.Length; i++)
            {
                TweenColor tween = tweens[i];
                // Only tweens that are not already running are started, so a second tap does not
                // restart a fade in progress.
                if (!tween.enabled)
                {
                    tween.Play(true);
                }
            }
        }
        else
        {
            // With no tweens to wait for, the step hands over to the next panel at once.
            FadeOutFinished();
        }
    }

    /// <summary>
    /// Clears faded entries from the front of the popup list, then appends a new entry with the
    /// achievement's name and points and re-lays out the table.
    /// </summary>
    void HandleAchievementGranted(ref Achievements.Achievement achievement)
    {
        if (NewAchievementPanel != null && NewAchievementPrefab != null)
        {
            Transform panel = NewAchievementPanel.transform.FindChild("Panel - NEW ACHIVEMENT");
            if (panel != null)
            {
                // i is never incremented, so index 0 is checked each pass. A child whose
                // Description label has alpha below 1 counts as faded and is removed, and its next
                // sibling moves to index 0. The loop stops at the first fully opaque child, or at
                // one without a Description label. Example: children A (alpha 0.4), B (alpha 1)
                // removes A and stops at B.
                for (int i = 0; i < panel.childCount; )
                {
                    Transform child = panel.GetChild(i);
                    if (child != null)
                    {
                        Transform desc = child.transform.FindChild("Description");
                        if (desc != null)
                        {
                            UILabel label = desc.GetComponent<UILabel>();
                            if (label != null)
                            {
                                if (label.color.a < 1.0f)
                                {
                                    // Detaching before Destroy matters because Destroy only takes
                                    // effect at the end of the frame. Without the detach,
                                    // childCount and GetChild(0) would still return the dying
                                    // child and the loop would never end.
                                    child.parent = null;
                                    Destroy(child.gameObject);
                                    continue;
                                }
                                break;
                            }
                        }
                    }
                    break;
                }
                GameObject newAchievement = Instantiate(NewAchievementPrefab) as GameObject;
                if (newAchievement != null)
                {
                    Transform desc = newAchievement.transform.FindChild("Description");
                    if (desc != null)
                    {
                        UILabel label = desc.GetComponent<UILabel>();
                        if (label != null)
                        {
                            label.text = achievement.DisplayName;
                        }
                    }
                    desc = newAchievement.transform.FindChild("Points");
                    if (desc != null)
                    {
                        UILabel label = desc.GetComponent<UILabel>();
                        if (label != null)
                        {
                            label.text = achievement.Points.ToString();
                        }
                    }
                    newAchievement.transform.parent = panel;
                    UITable table = panel.GetComponent<UITable>();
                    if (table != null)
                    {
                        // Reposition lays the new child out alongside the remaining entries.
                        table.Reposition();
                    }
                    NewAchievementPanel.SetActiveRecursively(true);
                }
            }
        }
    }

    void FadeOutFinished()
    {
        if (MyPlayground != null)
        {
            MyPlayground.SetActiveRecursively(false);
        }
        if(NextPanel != null)
        {
            NextPanel.SetActiveRecursively(true);
        }
        if (FlareAnimation != null)
        {
            FlareAnimation.Play("Blend_Flare");
        }
    }

}
