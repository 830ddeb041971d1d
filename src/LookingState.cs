using UnityEngine;

/// <summary>
/// Etat de sélection d'un élément de la structure, le défaut projet.
/// </summary>
public class LookingState : PlayerState
{
    private Color color;

    public LookingState()
    {
    }
    public override void Exit()
    {
        
    }

    public override bool Interract()
    {
        // Clicking any target moves the controller to the current building state.
        return (target != null);
    }

    public override void Enter()
    {
        UIManager.Instance.ToolsPanel.SetState(this);
        // On a failed parse, color stays as before. The first entry would then use the default
        // colour.
        ColorUtility.TryParseHtmlString("#0f7952", out color);
        GameManager.Instance.Grid.SetColor(color);
    }
}
