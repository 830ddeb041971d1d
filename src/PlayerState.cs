using UnityEngine;

/// <summary>
/// Classe décrivant un état du contrôleur, ce contrôleur implementant le pattern State.
/// Les fonctions nécessaires à la possible transition d'un état à un autre de cet objet sont Interract, Enter & Exit
/// </summary>
public abstract class PlayerState
{
    // L'objet actuellement visé par le contrôleur
    public static GameObject target;

    // L'état actuelle
    protected static PlayerState currentState;

    public PlayerState()
    {
    }

    public abstract bool Interract();
    public abstract void Enter();
    public abstract void Exit();

    /// <summary>
    /// Méthode qui s'occupe d'update pour chaque action possible du joueur, c'est à dire
    /// regarder une scène et positionner la caméra en conséquence si besoin, et updater l'affichage
    /// </summary>
    /// <param name="ch">Caméra à updater</param>
    public virtual void Update(CameraHandler ch)
    {
        // target is static and shared by all states. It is cleared each frame, so it only ever
        // holds what is under the cursor now.
        target = null;
        RaycastHit hit;
        Ray ray = ch.GetCamera().ScreenPointToRay(Input.mousePosition);
        Debug.DrawRay(ray.origin, ray.direction * 800, Color.red);
        // Si l'on intersecte quelquechose avec le rayon de la caméra, on cible cet objet
        if (Physics.Raycast(ray, out hit))
        {

            // Only the first hit counts, so terrain or an untagged object in front blocks
            // everything behind it.
            var tag = hit.collider.gameObject.tag;

            if (!tag.Equals("Terrain"))
            {
                // Only these five tags can become a target. Anything else leaves target null.
                if (tag.Equals("Beam") || tag.Equals("Wall") || tag.Equals("Joint") || tag.Equals("Cable") || tag.Equals("Marker"))
                {
                    target = hit.collider.gameObject;
                }
            }
        }
    }

    /// <summary>
    /// Méthode de rendu de la scène. On y dessine les indications visuelles à rendre au joueur,
    /// comme ce qu'il est en train de viser ou les différentes poutres constituant la structure.
    /// </summary>
    public virtual void Render()
    {
        if (target != null && GameManager.Instance.Grid != null)
            GameManager.Instance.Grid.SetCenter(target.transform.position);
    }

    /// <summary>
    /// Méthode permettant de savoir si l'objet ciblé par le joueur est accrochable, c'est à dire un joint ou un marqueur
    /// </summary>
    /// <returns></returns>
    protected bool IsTargetSnapped()
    {
        // Since only five tags can be targeted, this is true exactly for Joint and Marker.
        return !(target == null)
                        && !(target.tag.Equals("Beam"))
                        && !(target.tag.Equals("Cable"))
                        && !(target.tag.Equals("Wall"));
    }

    /// <summary>
    /// Méthode utilitaire permettant de savoir si un point dans l'espace est à l'intérieur de la grille
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    protected bool InBounds(Vector3 point)
    {
        // Bounds use half the step size. For example, Size.X 10 with step 2 accepts x in [0, 10).
        Vector3 scaleDown = GameManager.Instance.StepSize * 0.5f;
        return point.x < GameManager.Instance.Grid.Size.X * scaleDown.x && point.x >= 0
            && point.y < GameManager.Instance.Grid.Size.Y * scaleDown.y && point.y >= 0
            && point.z < GameManager.Instance.Grid.Size.Z * scaleDown.z && point.z >= 0;

    }
}
