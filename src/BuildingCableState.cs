using UnityEngine;

/// <summary>
/// Etat de construction d'un câble.
/// </summary>
public class BuildingCableState : BuildingState
{
    /// <summary>
    /// En entrant dans l'état, on colore les points d'attache en cyan
    /// </summary>
    public override void Enter()
    {
        if (IsTargetSnapped())
        {
            UIManager.Instance.ToolsPanel.SetState(this);
            EnterColored(Color.cyan);
        }
        else
        {
            GameManager.Instance.PlayerController.BackToLooking();
        }
    }

    /// <summary>
    /// A l'interraction, si l'objet ciblé par le joueur est dans un état d'accrockage, on construit un câble entre le point clické
    /// au moment de l'entrée dans l'état, et le point actuel
    /// </summary>
    public override bool Interract()
    {
        if (IsTargetSnapped())
        {
            Vector3 snappedTarget = GameManager.Instance.Snap(target.transform.position);
            // The spawned object is not checked. The result is the same whether or not a cable was
            // created.
            BuildHelper.Instance().InstanciateBuildComponent(from, snappedTarget, ResourceManager.Instance.CablePrefab);
            // Re-entering moves the start point to the clicked joint before the controller
            // switches state.
            Exit();
            Enter();
            // Always true after a build, so the controller leaves building mode after each cable.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Méthode de rendu de l'état, dessine un câble volumineux et semi transparent pour indiquer ou sera placé le câble en cas
    /// d'interraction.
    /// </summary>
    public override void Render()
    {
        base.Render();
        // The previous frame's ghost cable is removed before a new one is drawn, so only one ghost
        // exists at a time.
        GameObject.Destroy(hBInstance);
        if (target != null)
        {
            Vector3 snappedTarget = GameManager.Instance.Snap(target.transform.position);
            hBInstance = BuildHelper.Instance().ProceduralBuildComponent(ResourceManager.Instance.HollowCablePrefab, from, snappedTarget);
        }
    }
}
