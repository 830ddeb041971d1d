/*
 * Tracks the beams, walls and cables meeting at a joint sphere and holds the physics joints tying
 * them to it. Adding a component back-links this joint in the component's Adjacents and adds a
 * CharacterJoint, or, for a ready cable, a distance-limited ConfigurableJoint to its other end.
 * Removing one destroys the matching joints. The connector destroys its own object once its list
 * empties, through RemoveConnected or when Update finds every adjacent destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Connector : MonoBehaviour
{

    [SerializeField]
    protected List<GameObject> adjs;

    /// <summary>
    /// Returned by GetWidth and read by BuildHelper as the joint width.
    /// </summary>
    public float scale;

    public void Start()
    {
        transform.SetParent(GameObject.FindGameObjectWithTag("Terrain").transform, true);
    }

    private void Update()
    {
        // Destroyed adjacents compare equal to null and are dropped. The empty check runs inside
        // the loop, so a connector whose list is empty from the start is not removed here.
        foreach(GameObject adj in adjs.ToArray())
        {
            if(adj == null)
                adjs.Remove(adj);
            if (adjs.Count == 0)
            {
                DestroyImmediate(gameObject);
            }
        }
    }

    internal float GetWidth()
    {
        return scale;
    }

    public void AddAdjsAndJoints()
    {
        List<GameObject> missing = new List<GameObject>();
        // Destroyed entries are collected and removed after the loop, because removing from adjs
        // during the foreach would throw.
        foreach (GameObject go in adjs)
            if (go)
                AddBuildComponent(go);
            else
                missing.Add(go);
        foreach (var go in missing)
            adjs.Remove(go);
    }

    /// <summary>
    /// Adds to the list only, with no back-link or physics joint.
    /// </summary>
    public virtual void AddAdj(GameObject go)
    {
        adjs.Add(go);
    }

    public virtual void AddAdjacentComponent(GameObject go)
    {
        adjs.Add(go);
        AddBuildComponent(go);
    }

    public virtual void AddWall(GameObject wall)
    {
        // A wall is linked once; a repeat call for the same wall is ignored.
        if (!adjs.Contains(wall))
        {
            Wall w = wall.GetComponent<Wall>();
            adjs.Add(wall);
            w.Adjacents.Add(gameObject);
            AddJoint(wall);
        }
    }

    public void RemoveConnected(GameObject beam)
    {
        Disconnect(beam);

        adjs.Remove(beam);
        if (adjs.Count == 0)
        {
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// Returns the list itself, so changes made by callers affect this connector.
    /// </summary>
    internal List<GameObject> GetAdjacents()
    {
        return adjs;
    }

    protected void AddJoint(GameObject go)
    {
        if (go)
        {
            // The joint is anchored at this object's center, lets the two bodies collide and
            // breaks under a force of 10000.
            CharacterJoint cj = gameObject.AddComponent<CharacterJoint>();
            cj.breakForce = 10000;
            cj.enableCollision = true;
            cj.anchor = Vector3.zero;
            cj.autoConfigureConnectedAnchor = true;
            cj.connectedBody = go.gameObject.GetComponent<Rigidbody>();
        }
    }

    protected void AddSpringJoint(GameObject other)
    {
        if (other)
        {
            gameObject.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Extrapolate;
            other.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Extrapolate;
            ConfigurableJoint cj = gameObject.AddComponent<ConfigurableJoint>();
            cj.breakForce = 20000;
            cj.enableCollision = true;
            cj.anchor = Vector3.zero;
            cj.autoConfigureConnectedAnchor = false;
            cj.connectedAnchor = Vector3.zero;
            cj.connectedBody = other.GetComponent<Rigidbody>();
            cj.xMotion = ConfigurableJointMotion.Limited;
            cj.yMotion = ConfigurableJointMotion.Limited;
            cj.zMotion = ConfigurableJointMotion.Limited;
            SoftJointLimit sjl = cj.linearLimit;
            // The limit is the current distance, so the bodies can move closer but no farther
            // apart than when the cable was attached.
            sjl.limit = (transform.position - other.transform.position).magnitude;
            cj.linearLimit = sjl;
        }
    }

    private void Disconnect(GameObject beam)
    {
        var joints = gameObject.GetComponents<Joint>();
        foreach (Joint j in joints)
        {
            // Joints to beam are destroyed at the end of the frame, and this connector is removed
            // from a Beam's adjacents; joints with no connected body are removed at once.
            if (j && j.connectedBody)
            {
                if (j.connectedBody.Equals(beam.GetComponent<Rigidbody>()))
                {
                    Destroy(j);
                    if (beam.GetComponent<Beam>())
                        beam.GetComponent<Beam>().Adjacents.Remove(gameObject);
                }
            }
            else
                DestroyImmediate(j);
        }
    }

    private void AddBuildComponent(GameObject go)
    {
        if (go.GetComponent<Beam>())
            go.GetComponent<Beam>().Adjacents.Add(gameObject);
        if (go.GetComponent<Wall>())
            go.GetComponent<Wall>().Adjacents.Add(gameObject);
        if (go.GetComponent<Cable>())
        {
            Cable c = go.GetComponent<Cable>();
            c.Adjacents.Add(gameObject);
            // A cable that is not yet Ready gets only the back-link; a ready one gets a spring
            // joint to its first other adjacent.
            if (c.Ready)
            {
                foreach (GameObject other in c.Adjacents)
                    if (other != gameObject)
                    {
                        AddSpringJoint(other);
                        return;
                    }
            }
        }
        else
            AddJoint(go);
    }
}
