/*
 * Shared base for placed building parts. Collisions are only recorded in OnCollisionEnter;
 * Refresh, called once per frame from Update, then sends the stored collision to the subclass
 * handler that matches the other object's tag. When two parts touch, only the one built later
 * keeps the collision, so each contact is handled once. Parts can also be locked, which stops
 * editing and swaps in a different material.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BuildComponent : MonoBehaviour
{
    /// <summary>
    /// Cleared only by Lock; other code reads it through isEditable.
    /// </summary>
    protected bool editable = true;
    public Material uneditableMaterial;
    public bool hasCollided;
    /// <summary>
    /// The pending contact that Refresh will handle; it is set only by OnCollisionEnter.
    /// </summary>
    public Collision collision;
    public bool OnGrid;
    public bool Wait;
    /// <summary>
    /// Time.time at Start; it decides which of two touching parts handles their collision.
    /// </summary>
    public float buildTime = 0;
    public Vector3 renderScale = new Vector3(0.1f, 1f, 0.1f);
    public Vector3 colliderScale = new Vector3(0.02f, 1f, 0.02f);
    protected bool deleted = false;
    /// <summary>
    /// Same list object as the public adjacents field.
    /// </summary>
    internal List<GameObject> Adjacents => adjacents;
    

    public List<GameObject> adjacents = new List<GameObject>();

    /// <summary>
    /// True once at least two adjacent objects are listed.
    /// </summary>
    public bool Ready => adjacents.Count >= 2;
    

    /// <summary>
    /// Does nothing when the object has no Rigidbody.
    /// </summary>
    public void SetKinematic(bool k)
    {
        Rigidbody rb = gameObject.GetComponent<Rigidbody>();
        if (rb)
        {
            rb.isKinematic = k;
        }
    }

    protected abstract void CollisionWithBeam();
    protected abstract void CollisionWithCable();
    protected abstract void CollisionWithJoint();
    protected abstract void CollisionWithWall();

    public bool isEditable()
    {
        return editable;
    }

    public void Lock()
    {
        editable = false;
        var mr = gameObject.GetComponentInChildren<MeshRenderer>();
        if (mr != null)
        {
            mr.material = uneditableMaterial;
        }
    }

    /// <summary>
    /// Parents the part under the object tagged Terrain and keeps its world position. It then
    /// applies the collider and render sizes and records buildTime.
    /// </summary>
    public void Start()
    {
        var terrain = GameObject.FindGameObjectWithTag("Terrain");
        transform.SetParent(terrain.transform, true);
        gameObject.GetComponent<BoxCollider>().size = colliderScale;
        gameObject.transform.GetChild(0).localScale = renderScale;
        buildTime = Time.time;
    }

    protected void Refresh()
    {
        // collider is checked with Unity's null test, so a contact whose collider was destroyed
        // since it was recorded is dropped.
        if (collision != null && hasCollided && !(collision.collider == null))
        {
            // Fonction de récupération et traitement de la collision
            // barre - barre ou cable
            if (collision.gameObject.tag.Equals("Beam"))
            {
                CollisionWithBeam();
            }
            else if (collision.gameObject.tag.Equals("Cable"))
            {
                CollisionWithCable();
            }
            else if (collision.gameObject.tag.Equals("Joint"))
            {
                CollisionWithJoint();
            }
            // collision is cleared only after a handled contact, while hasCollided is reset on
            // every call, so each recorded contact is acted on at most once.
            collision = null;
        }
        hasCollided = false;
    }

    void Update()
    {
        Refresh();
    }

    // stock les data des possibles collisions pour pouvoir les traiter dans Update
    void OnCollisionEnter(Collision col)
    {
        // Only kinematic parts record contacts, and only one contact is kept per frame until
        // Refresh clears hasCollided.
        if (gameObject.GetComponent<Rigidbody>().isKinematic && !hasCollided)
        {
            if (col.gameObject.tag.Equals("Beam") || col.gameObject.tag.Equals("Cable"))
            {
                hasCollided = true; // stockage des infos
                var buildCol = col.gameObject.GetComponent<BuildComponent>();
                buildCol.hasCollided = true; // informe le component parent aussi d'une collision


                // si buildTime de this > buildTime de collider : collision = la nouvelle collision
                // Sinon c'est l'autre composant qui va s'occuper du traitement, à son propre appel
                if (buildTime > buildCol.buildTime)
                {
                    collision = col;
                }
                else
                {
                    buildCol.hasCollided = false;
                }
            }


            if (col.gameObject.tag.Equals("Joint"))
            {
                var ends = BuildHelper.Instance().EndsOfNestedObject(gameObject);
                var sphereA = BuildHelper.Instance().SphereAtPosition(ends[0]);
                var sphereB = BuildHelper.Instance().SphereAtPosition(ends[1]);
                // Joints sitting at this part's own two ends are ignored. Only a joint the part
                // passes through is queued.
                if (!col.gameObject.Equals(sphereA) && !col.gameObject.Equals(sphereB))
                {
                    collision = col;
                    hasCollided = true;
                }
            }
        }
    }
}
