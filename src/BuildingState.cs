using UnityEngine;

/// <summary>
/// Etat de construction d'un élément de la structure.
/// </summary>
public abstract class BuildingState : PlayerState
{
    // Le point A de la forme à construire
    protected Vector3 from;

    // Le joint A de la forme à construire -> Il peut être créé à l'endroit où se trouve A
    // ou être un joint existant.
    protected GameObject fromSphere;

    // Le prévisualiseur du joint A à colorier ou à Instantier
    protected GameObject fromSphereTemp;
    // Le prévisualiseur de la forme à Instantier
    protected GameObject hBInstance;

    /// <summary>
    /// Méthode utilitaire permettant de colorier le joint A de l'état de construction
    /// </summary>
    /// <param name="c"> couleur désirée</param>
    protected void EnterColored(Color c)
    {
        // This assumes target is non-null; callers check IsTargetSnapped first.
        GameManager.Instance.Grid.SetColor(c);
        // On calcule le snap du point ciblé
        from = GameManager.Instance.Snap(target.transform.position);
        // On récupère le joint existant dans ce snap, sinon c'est que cela devra être prévisualisé
        fromSphere = BuildHelper.Instance().SphereAtPosition(from);
        // Si le joint existe déja
        if (fromSphere)
        {
            // On récupère l'outline et on active l'affichage pour colorer le joint
            fromSphere.GetComponentInChildren<Outline>().enabled = true;
            fromSphere.GetComponentInChildren<Outline>().OutlineColor = c;
        }
        else
        {
            // Si il n'y a pas de joint existant, on dessine la prévisualisation à la place
            fromSphereTemp = GameObject.Instantiate(ResourceManager.Instance.JointPrefab);
            // If the snapped point already holds a joint, its outline is reused. Otherwise a
            // preview joint is created here.
            fromSphereTemp.transform.position = from;
            // On supprimer le comportement de collision temporairement
            fromSphereTemp.GetComponent<Connector>().enabled = false;
            // With its collider off, the preview cannot be hit by the camera raycast and become
            // its own target.
            fromSphereTemp.GetComponent<SphereCollider>().enabled = false;
            // On active l'outline
            fromSphereTemp.GetComponentInChildren<Outline>().enabled = true;
            fromSphereTemp.GetComponentInChildren<Outline>().OutlineColor = c;
        }
    }
    /// <summary>
    /// Méthode de sortie de l'état hérité, on enlève l'outline du joint as ou on supprime la prévisualisation dans le cas où il
    /// n'existait pas
    /// </summary>
    public override void Exit()
    {
        // An existing joint only loses its outline. Only the preview built in EnterColored is
        // destroyed.
        if (fromSphere)
        {
            fromSphere.GetComponentInChildren<Outline>().enabled = false;
        }
        else
        {
            // hBInstance is destroyed as well, so no ghost shape outlives the state.
            GameObject.Destroy(fromSphereTemp);
        }
        GameObject.Destroy(hBInstance);
    }
}
