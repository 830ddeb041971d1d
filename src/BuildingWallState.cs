/*
 * Builds a wall from three joints picked one click at a time. Enter stores the clicked joint as A,
 * later Interract calls fill B and then C, and Exit clears their black outlines.
 * Vector3.negativeInfinity marks an unset point, and the 1e6 magnitude tests tell it apart from a
 * set one.
 */
using UnityEngine;

public class BuildingWallState : BuildingState
{
    private Vector3 A;
    private Vector3 B;
    private Vector3 C;

    public override void Enter()
    {
        //On peut que créer des murs en selectionnant des join
        if (target != null && target.tag.Equals("Joint"))
        {
            UIManager.Instance.ToolsPanel.SetState(this);
            // Resetting all three points first means B and C are unset every time the state is
            // entered, whatever points an earlier wall used.
            A = Vector3.negativeInfinity;
            B = Vector3.negativeInfinity;
            C = Vector3.negativeInfinity;
            GameManager.Instance.Grid.SetColor(Color.black);
            A = GameManager.Instance.Snap(target.transform.position);
            //On passe l'otliner en noir pour montrer la sélection
            Outline outline = target.GetComponentInChildren<Outline>();
            if (outline)
            {
                outline.enabled = true;
                outline.OutlineColor = Color.black;
            }
        }
        else
            GameManager.Instance.PlayerController.BackToLooking();
    }

    //Méthode de sortie d'état qui supprime les outline sur les joint utilisé pour séléctionner
    private void DisableVector(Vector3 V)
    {
        // An unset point has infinite magnitude, so it is skipped. The outline is only cleared if
        // a joint exists at that position.
        if (V.magnitude < 1e6)
        {
            GameObject go = BuildHelper.Instance().SphereAtPosition(V);
            if (go)
            {
                go.GetComponentInChildren<Outline>().enabled = false;
            }
        }
    }

    public override void Exit()
    {
        DisableVector(A);
        DisableVector(B);
        DisableVector(C);
    }

    public override bool Interract()
    {
        //On créer le mur (défini par 3 choix via l'interface)
        if (target != null && target.tag.Equals("Joint"))
        {
            target.GetComponentInChildren<Outline>().enabled = true;
            target.GetComponentInChildren<Outline>().OutlineColor = Color.black;
            if (A.magnitude > 1e6)
            {
                A = GameManager.Instance.Snap(target.transform.position);
            }
            else if (B.magnitude > 1e6)
            {
                B = GameManager.Instance.Snap(target.transform.position);
            }
            else
            {
                // Clicking another joint after B moves C there and drops the black outline from
                // the previous C, unless that joint is the one just clicked.
                if (C.magnitude < 1e6 && BuildHelper.Instance().SphereAtPosition(C) != target)
                {
                    BuildHelper.Instance().SphereAtPosition(C).gameObject.GetComponentInChildren<Outline>().enabled = false;
                }
                C = GameManager.Instance.Snap(target.transform.position);
            }
        }
        else
            return true;
        
        // True only once all three points are set, an object links B and C, and BuildWall
        // succeeds. Clicking anything that is not a joint also returns true, which makes the
        // controller leave the state.
        return (A.magnitude < 1e6 && B.magnitude < 1e6 && C.magnitude < 1e6 &&
             BuildHelper.Instance().ObjectFromTo(B, C) != null &&
             BuildHelper.Instance().BuildWall(A, B, C));
    }

}
