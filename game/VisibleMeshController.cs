using System;
using UnityEngine;

[Serializable]
public partial class VisibleMeshController : MonoBehaviour
{
    public static int Player;

    static VisibleMeshController()
    {
        // Red moves first.
        Player = 1;
    }

    // Use this for initialization
    public virtual void Start()
    {
    }

    public virtual void OnMouseUp()
    {
        Transform other = null;
        // A cell that already shows a piece keeps it, and the turn stays.
        if (transform.FindChild("Red_Ball").renderer.enabled || transform.FindChild("Black_Ball").renderer.enabled) {
            return;
        }
        if (Player == 1) {
            other = transform.FindChild("Red_Ball");
            // Player is static, so the turn is shared by every cell.
            Player = 2;
        } else {
            other = transform.FindChild("Black_Ball");
            Player = 1;
        }
        // Shows the chosen piece; if the child is missing, other is null and this throws.
        other.renderer.enabled = true;
    }
}
