using UnityEngine;
/// <summary>
/// Etat de construction d'une poutre.
/// </summary>
public class BuildingBeamState : BuildingState
{
    /// <summary>
    /// En entrant dans l'état, on colore les points d'attache en bleu
    /// </summary>
    public override void Enter()
    {
        // The start point is fixed only on a Joint or Marker target. Entering with no target or a
        // Beam, Cable or Wall target drops straight back to looking.
        if (IsTargetSnapped())
        {
            UIManager.Instance.ToolsPanel.SetState(this);
            EnterColored(Color.blue);
        }
        else
        {
            GameManager.Instance.PlayerController.BackToLooking();
        }
    }

    /// <summary>
    /// A l'interraction, si l'objet ciblé par le joueur est dans un état d'accrockage, on construit une poutre entre le point clické
    /// au moment de l'entrée dans l'état, et le point actuel
    /// </summary>
    public override bool Interract()
    {
        // Nothing is built unless the current target is a joint or marker. A click elsewhere
        // returns false, so the state is kept.
        if (IsTargetSnapped())
        {
            Vector3 snappedTarget = GameManager.Instance.Snap(target.transform.position);
            //On fait le calcul de création de la poutre que si on a une solution créable de placer la poutre
            GameObject spawned = BuildHelper.Instance().InstanciateBuildComponent(from, snappedTarget, ResourceManager.Instance.BeamPrefab);
            // Exit then Enter makes the clicked point the new start point, so the next click
            // chains another beam from here.
            Exit();
            Enter();
            // True makes the controller leave to looking. That happens only when no beam was
            // spawned, so successful builds stay in beam mode.
            return (spawned == null);
        }
        return false;
    }

    /// <summary>
    /// Méthode de rendu de l'état, dessine une poutre volumineuses et semi transparente pour indiquer ou sera placé la poutre en cas
    /// d'interraction.
    /// </summary>
    public override void Render()
    {
        base.Render();
        // The ghost beam is destroyed and rebuilt every frame. With no target, no ghost is drawn.
        GameObject.Destroy(hBInstance);
        if (target != null)
        {
            Vector3 snappedTarget = GameManager.Instance.Snap(target.transform.position);
            hBInstance = BuildHelper.Instance().ProceduralBuildComponent(ResourceManager.Instance.HollowBeamPrefab, from, snappedTarget);
        }
    }
}
