/*
 * Keeps a cable stretched between its first two adjacent joints and removes it on collision. Each
 * frame, Update runs the base Refresh and, while the static wait flag is set and the cable is not
 * deleted, refits the cable's length, position and orientation. Hitting a beam, joint or wall goes
 * through BuildHelper.DeleteCable, which snapshots and unlinks; hitting another cable destroys it
 * directly.
 */
using UnityEngine;

public class Cable : BuildComponent
{
    // Indique si l'on peut continuer à raffiner le meilleur emplacement
    public static bool wait;

    // Raffinage du meilleur emplacement
    protected void SelfRefresh()
    {
        // Requires two adjacents. From A to B at distance 2 with JointRadius 0.2: l = 1.8, the
        // cable starts 0.1 from A, ends 0.1 short of B and is centered 1.0 from A.
        Vector3 posA = adjacents[0].transform.position;
        Vector3 posB = adjacents[1].transform.position;
        Vector3 diff = (posB - posA).normalized;
        float l = (posB - posA).magnitude - ResourceManager.Instance.JointRadius;
        
        Vector3 posNotJoint = posA + diff * ResourceManager.Instance.JointRadius / 2;

        var colliderSize = gameObject.GetComponent<BoxCollider>().size;
        colliderSize.y = l;
        gameObject.GetComponent<BoxCollider>().size = colliderSize;

        var cubeScale = gameObject.transform.GetChild(0).localScale;
        cubeScale.y = l;
        gameObject.transform.GetChild(0).localScale = cubeScale;

        Vector3 topPosition = posNotJoint;
        Vector3 bottomPosition = posNotJoint + l * diff;
        transform.position = (topPosition + bottomPosition) / 2;
        // LookAt aims local z at B, and the 90 degree turn brings the y axis, along which length
        // was set, onto the A-B line.
        transform.LookAt(posB);
        transform.Rotate(Vector3.left, 90);
        
        transform.SetParent(transform);

        // anti-collision
        var c = GetComponent<Collider>();
        // Physics ignores contact between the cable and its own two end joints.
        Physics.IgnoreCollision(c, adjacents[0].GetComponent<Collider>());
        Physics.IgnoreCollision(c, adjacents[1].GetComponent<Collider>());
    }

    void Update ()
    {
        Refresh();
        if (wait && !deleted)
        {
            SelfRefresh();
        }
    }

    protected override void CollisionWithBeam()
    {
        deleted = true;
        BuildHelper.Instance().DeleteCable(gameObject);
    }

    protected override void CollisionWithCable()
    {
        Destroy(gameObject);
    }

    protected override void CollisionWithJoint()
    {
        deleted = true;
        BuildHelper.Instance().DeleteCable(gameObject);
    }

    protected override void CollisionWithWall()
    {
        deleted = true;
        BuildHelper.Instance().DeleteCable(gameObject);
    }
}
