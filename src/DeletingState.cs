using UnityEngine;

/// <summary>
/// Etat de suppresion d'un objet.
/// </summary>
public class DeletingState : PlayerState
{
    public DeletingState() : base()
    {
    }

    /// <summary>
    /// En entrant dans l'état, on change la couleur de la grille en rouge.
    /// </summary>
    public override void Enter()
    {
        // The tools panel icon and the grid colour both signal delete mode.
        UIManager.Instance.ToolsPanel.SetState(this);
        GameManager.Instance.Grid.SetColor(Color.red);
    }

    /// <summary>
    /// En quittant l'état, rien à faire.
    /// </summary>
    public override void Exit()
    {
    }

    /// <summary>
    /// A l'interraction, si l'objet est une poutre, un câble ou un mur on demande la supprimer.
    /// </summary>
    /// <returns></returns>
    public override bool Interract()
    {
        if (target != null)
        {
            GameObject go = target.gameObject;
            Beam b = go.GetComponent<Beam>();
            Cable c = go.GetComponent<Cable>();
            Wall w = go.GetComponent<Wall>();
            // Beams and cables are removed only when isEditable. Walls are always removed.
            if (b && b.isEditable())
                BuildHelper.Instance().DeleteBeam(go);
            else if (c && c.isEditable())
                BuildHelper.Instance().DeleteCable(go);
            else if (w)
                BuildHelper.Instance().DeleteWall(go);
        }
        // Always false, so a click never leaves delete mode; leaving goes through the UI.
        return false;
    }

    public void Render()
    {
       
    }
}
