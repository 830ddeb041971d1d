/*
 * A beam handles collisions that BuildComponent has queued. It deletes itself when it hits another
 * beam, destroys a cable it hits, and when it crosses a joint it is replaced by two beams that
 * meet at that joint. Each frame it also stretches its texture to fit its length.
 */
using UnityEngine;

public class Beam : BuildComponent
{
    
    /// <summary>
    /// Tiles the texture along U at one repeat per 5 world units of the first child's Y scale, so a
    /// child scaled to 10 gets a tiling of 2. The bool test on this is Unity's overload and fails
    /// once the object is destroyed.
    /// </summary>
    protected void SelfRefresh()
    {
        if (this)
        {
            var scaleY0 = transform.GetChild(0).lossyScale.y;
            GetComponentInChildren<MeshRenderer>().material.SetTextureScale("_MainTex", new Vector2(scaleY0/5f, 1f) );
        }
    }
    /// <summary>
    /// Unity calls this Update instead of the base class's private one, so Refresh must be called
    /// here or queued collisions are never handled.
    /// </summary>
    void Update()
    {
        Refresh();
        if (!deleted)
        {
            SelfRefresh();
        }
    }

    protected override void CollisionWithBeam()
    {
        var center = Vector3.zero;
        foreach (var contact in 
            collision.contacts)
        {
            center += contact.point;
        }
        
        center /= (1.0f * collision.contacts.Length);
        
        var ends = BuildHelper.Instance().EndsOfNestedObject(gameObject);
        var endsCol = BuildHelper.Instance().EndsOfNestedObject(collision.gameObject);
        

        // Lorsqu'une barre percute une barre
        if (((ends[0] - endsCol[0]).sqrMagnitude < 0.010f 
             && (ends[1] - endsCol[1]).sqrMagnitude < 0.010f) 
            || ((ends[0] - endsCol[1]).sqrMagnitude < 0.010f 
                && (ends[1] - endsCol[0]).sqrMagnitude < 0.010f) || !collision.gameObject.GetComponent<Beam>().isEditable())
        {
            BuildHelper.Instance().DeleteBeam(gameObject);
        }
        
        else
        {
            BuildHelper.Instance().DeleteBeam(gameObject);
        }

    }


    protected override void CollisionWithCable()
    {
        Destroy(collision.gameObject);
    }

    protected override void CollisionWithJoint()
    {
        // With ends A and B and the joint snapped to grid point C, this beam is removed and two
        // beams, A to C and C to B, are built in its place.
        var colPos = GameManager.Instance.Snap(collision.gameObject.transform.position);
        var ends = BuildHelper.Instance().EndsOfNestedObject(gameObject);

        BuildHelper.Instance().DeleteBeam(gameObject);
        
        var prefab = ResourceManager.Instance.BeamPrefab;
        BuildHelper.Instance().InstanciateBuildComponent(ends[0], colPos, prefab);
        BuildHelper.Instance().InstanciateBuildComponent(colPos, ends[1], prefab);
    }

    protected override void CollisionWithWall()
    {
        BuildHelper.Instance().DeleteWall(collision.gameObject);
    }

   
}
