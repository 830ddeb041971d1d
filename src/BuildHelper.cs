/*
 * Builds and removes the pieces of a structure: beams stretched between two points, and walls
 * spanning three or four joint positions. It keeps each piece linked through Connector components
 * to the joint spheres at its ends. A joint is found by a 0.05 physics overlap around a position,
 * and one is created from the joint prefab when none is there. Building and deleting push an
 * inactive copy of GameManager.Instance.World onto a bounded undo stack, which PopOldWorld and
 * ClearOldWorlds consume. All callers share one lazily created instance; its jointWidth, read once
 * from the joint prefab, sizes beams and places wall outlines and beam ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildHelper : ScriptableObject
{ // Instance statique
    /// <summary>
    /// Set only by Instance(), on its first call.
    /// </summary>
    private static BuildHelper instance;

    /// <summary>
    /// On utilisera cette longueur jointWidth pour positionner les poutres, les murs, etc. 
    /// On la gardera fixe en prenant le moins longueur de joint.
    /// </summary>
    private float jointWidth;

    /// <summary>
    /// The first call reads ResourceManager.Instance.JointPrefab, so it must come after that
    /// resource is available.
    /// </summary>
    public static BuildHelper Instance()
    {
        if (instance == null)
        {
            instance = CreateInstance<BuildHelper>();
            // GetWidth returns the Connector's scale field, so jointWidth is the prefab's
            // configured width and is not read again.
            instance.jointWidth = ResourceManager.Instance.JointPrefab.GetComponent<Connector>().GetWidth();
        }
        return instance;
    }

    // PUBLIC
    public GameObject InstanciateBuildComponent(Vector3 from, Vector3 snapped, GameObject go)
    {
        // Endpoints less than 0.05 apart are rejected, which also keeps ProceduralBuildComponent
        // from dividing by a zero length.
        if (Vector3.Magnitude(from - snapped) < .05f)
            return null;
        GameObject build = ProceduralBuildComponent(go, from, snapped);
        // Joints at both ends are looked up first; CheckAndInstantiateJoint replaces a null result
        // with a new joint and moves an existing one exactly onto the given point.
        GameObject sphFrom = SphereAtPosition(from);
        GameObject sphTo = SphereAtPosition(snapped);
        sphFrom = CheckAndInstantiateJoint(sphFrom, from);
        sphTo = CheckAndInstantiateJoint(sphTo, snapped);
        // Registering with each end's Connector adds the back-link in the component's Adjacents
        // and a physics joint, or a spring joint for a ready cable.
        sphFrom.GetComponent<Connector>().AddAdjacentComponent(build);
        sphTo.GetComponent<Connector>().AddAdjacentComponent(build);
        // The snapshot is taken once the component and its joints exist, with the component
        // recorded as the object concerned.
        PushOldWorlds(build);
        return build;
    }

    /// <summary>
    /// Only list[0], list[1] and list[2] become vertices, while the center averages every entry.
    /// </summary>
    public GameObject BuildWallTriangle(Vector3[] list)
    {
        GameObject result = new GameObject();

        // Each corner appears twice so the two triangles below can use opposite winding, making
        // the wall visible from both sides.
        Vector3[] actualVertices = new Vector3[] { list[0], list[1], list[2], list[0], list[1], list[2] };

        int[] actualIndices = {
            //Top
             2, 1, 0,
            //Bottom
             0, 1, 2
        };

        Vector3 center = Vector3.zero;

        for (int i = 0; i < list.Length; i++)
        {
            center += list[i];
        }
        center /= list.Length;

        Debug.Log("center = " + center);

        Debug.Log("Le A = " + list[0]);
        result.name = "Wall";
        result.tag = "Wall";
        MeshFilter filter = result.AddComponent<MeshFilter>();
        result.AddComponent<MeshRenderer>();
        Mesh mesh = filter.mesh;

        mesh.vertices = actualVertices;
        mesh.triangles = actualIndices;

        result.GetComponent<MeshRenderer>().sharedMaterial = ResourceManager.Instance.WallMaterial;

        result.transform.position = center / 4;

        Rigidbody r = result.AddComponent<Rigidbody>();
        r.isKinematic = true;
        r.mass = .01f;

        // A non-convex MeshCollider is accepted here because the Rigidbody is kinematic.
        MeshCollider col = result.AddComponent<MeshCollider>();

        col.convex = false;

        // Requires an object tagged Terrain in the scene; world position is kept when reparenting.
        result.transform.SetParent(GameObject.FindGameObjectWithTag("Terrain").transform, true);

        // Corners are kept on the Wall so ConnectWall and DeleteWall can find the joint at each
        // one later.
        result.AddComponent<Wall>().corners = list;

        result.transform.localScale = .075f * Vector3.one;

        return result;
    }


    // forme => positions des points dans le sol format 3D (y = 0)
    public GameObject BuildWall(Vector3[] list)
    {
        // The outline rounds every corner: PartCircle gives up to 12 points per corner, all
        // collected into one ring, and the average of the corners is appended as a fan center.
        // Front and back copies of that ring sit half of wallWidth on each side of the plane and
        // are joined by side triangles.
        GameObject result = new GameObject();

        /************** Entities needed **************/
        
        int pointsInAllArcs = 0;
        Vector3 center = Vector3.zero;
        List<Vector3> allPointsAllArcs = new List<Vector3>();


        /***** Vertices and Indices *****/
        
        for (int i = 0; i < list.Length; i++)
        {
            // Neighbours wrap around: with four corners, corner 0 gets before = (0+3)%4 = 3 and
            // after = (0+5)%4 = 1.
            int index_before = (i + list.Length - 1) % list.Length;
            int index_after = (i + list.Length + 1) % list.Length;

            // Arc points lie jointWidth/2 from the corner; points where a beam already sits are
            // dropped, so an arc may hold fewer than 12.
            Vector3[] pointsInArc = PartCircle(list[i], list[index_before], list[index_after]);

            center += list[i]; // pas anticiper le meilleure place pour le centre
            pointsInAllArcs += pointsInArc.Length;

            allPointsAllArcs.AddRange(pointsInArc);
        }
        
        center /= list.Length;
        // The center is the last entry, at index pointsInAllArcs, which the front fan below relies
        // on.
        allPointsAllArcs.Add(center);

        Vector3[] points = allPointsAllArcs.ToArray();

        // The first half holds front vertices and the second half back vertices; the back copy of
        // point k is at k + pointsInAllArcs + 1.
        Vector3[] actualVertices = new Vector3[allPointsAllArcs.Count * 2];

        // The normal comes from the first three corners only; BuildWall(a,b,c) checks beforehand
        // that a fourth corner lies in the same plane.
        Vector3 normal = new Plane(list[0], list[1], list[2]).normal;
        for (int i = 0; i < allPointsAllArcs.Count; i++)
        {
            // Vertices are relative to center, and the transform is placed at center below.
            actualVertices[i] = points[i] - center + normal * wallWidth / 2;
            actualVertices[i + points.Length] = points[i] - center - normal * wallWidth / 2;
        }

        // Each ring point takes 12 indices: 3 for the front fan, 3 for the back fan and 6 for two
        // side triangles. With four corners and no dropped points, P = 48 gives 98 vertices and
        // 576 indices.
        int[] actualIndices = new int[3 * pointsInAllArcs * 2 * 2];

        // Head
        for (int i = 0; i < pointsInAllArcs; i++)
        {
            // The last ring point wraps to 0 to close the fan.
            int next_i = i + 1;
            if (next_i > pointsInAllArcs - 1)
                next_i = 0;
            actualIndices[3 * i] = i;
            actualIndices[3 * i + 1] = next_i;
            actualIndices[3 * i + 2] = pointsInAllArcs;

            /***** back *****/

            int index_in_2arcs = i + pointsInAllArcs;
            // The back fan is stored from index 3P. It uses back center 2P+1 and lists vertices in
            // reverse order, so it faces the other way.
            actualIndices[3 * index_in_2arcs] = 2 * pointsInAllArcs + 1;
            actualIndices[3 * index_in_2arcs + 1] = next_i + pointsInAllArcs + 1;
            actualIndices[3 * index_in_2arcs + 2] = i + pointsInAllArcs + 1;
        }
        // Foot
        for(int i = 0; i < pointsInAllArcs; i++)
        {
            // The side band starts at index 6P. For ring edge i to next_i it adds triangles (back
            // i, back next, front i) and (back next, front next, front i).
            int next_i = (i + 1 + pointsInAllArcs) % pointsInAllArcs;
            int paa_1_plus_next_i = next_i + pointsInAllArcs + 1;
            int paa_1_plus_i = i + pointsInAllArcs + 1;
            int shift = 6 * i + 6 * pointsInAllArcs;
            actualIndices[shift + 5] = i;
            actualIndices[shift + 4] = next_i;
            actualIndices[shift + 3] = paa_1_plus_next_i;
            actualIndices[shift + 2] = i;
            actualIndices[shift + 1] = paa_1_plus_next_i;
            actualIndices[shift + 0] = paa_1_plus_i;
        }

        /************** Crafting the GO **************/

        result.name = "Wall";
        result.tag = "Wall";
        MeshFilter filter = result.AddComponent<MeshFilter>();
        result.AddComponent<MeshRenderer>();
        Mesh mesh = filter.mesh;

        mesh.vertices = actualVertices;
        mesh.triangles = actualIndices;

        result.GetComponent<MeshRenderer>().sharedMaterial = ResourceManager.Instance.WallMaterial;

        result.transform.position = center;

        Rigidbody r = result.AddComponent<Rigidbody>();
        r.isKinematic = true;
        r.mass = 20e-3f;

        MeshCollider col = result.AddComponent<MeshCollider>();

        col.convex = true;

        result.transform.SetParent(GameObject.FindGameObjectWithTag("Terrain").transform, true);

        result.AddComponent<Wall>().corners = list;

        result.transform.localScale = .094f * Vector3.one;

        return result;
    }

    /// <summary>
    /// For each edge, corner i to corner i+1 with wrap, finds the object joined to both corner
    /// joints and attaches the wall to the joints at that object's two ends.
    /// </summary>
    public void ConnectWall(Wall w)
    {
        // New wall => to connect
        // Joints :
        Vector3[] corners = w.corners;
        bool missing = false;

        for(int i = 0; i < corners.Length; i++)
        {
            int j = (i + 1) % corners.Length;
            GameObject go = ObjectFromTo(corners[i], corners[j]);
            // When no object joins two corners, ObjectFromTo and then EndsOfNestedObject return
            // null and indexing ends throws. The catch treats this as a missing beam: the wall is
            // deleted, the popup is shown and no snapshot is pushed.
            Vector3[] ends = EndsOfNestedObject(go);
            for (int k = 0; k < 2; k++)
                if(!missing)
                    try
                    {
                        GameObject joint = SphereAtPosition(ends[k]);
                        if (joint)
                            joint.GetComponent<Connector>().AddWall(w.gameObject);                       
                    }
                    catch
                    {
                        Instance().DeleteWall(w.gameObject);
                        // Once missing is set, later edges still run ObjectFromTo, but no more
                        // joints are touched.
                        missing = true;
                        PopUpGestion.MissingBeam();
                    }
        }
        if (!missing)
            PushOldWorlds(w.gameObject);
    }

    internal bool BuildWallTriangle(Vector3 a, Vector3 b, Vector3 c)
    {
        // Rejects any side shorter than 0.05.
        if ((b - a).magnitude < .05f || (c - b).magnitude < .05f || (c - a).magnitude < .05f)
            return false;
        Vector3[] corners = new Vector3[] {a, b, c};
        if (Planar(corners))
        {
            GameObject wall = BuildWallTriangle(corners);
            ConnectWall(wall.GetComponent<Wall>());
            return true;
        }
        return false; // Points ne sont pas dans le meme plan

    }

    /// <summary>
    /// Treats a, b and c as consecutive corners: a and c must each be joined by beams to b and to
    /// one unknown fourth corner d.
    /// </summary>
    internal bool BuildWall(Vector3 a, Vector3 b, Vector3 c)
    {
        if ((b - a).magnitude < .05f || (c - b).magnitude < .05f || (c - a).magnitude < .05f)
            return false; // points trop proches

        List<Vector3> candidates = new List<Vector3>();

        // For a = (0,0,0), b = (1,0,0), c = (1,1,0): the far ends of beams at a (other than b) are
        // matched against the far ends of beams at c (other than b), and a shared end at (0,1,0)
        // becomes d.
        foreach (Vector3 n in OtherSpheresPosFrom(SphereAtPosition(a)))
        { 
            if(Vector3.Distance(n, b) > .01f)
            {
                foreach (Vector3 m in OtherSpheresPosFrom(SphereAtPosition(c)))
                {
                    if(Vector3.Distance(m, b) > .01f && Vector3.Distance(n, m) < .01f)
                    {
                        candidates.Add(n);
                    }
                }
            }
        }

        // Exactly one candidate is required. None, as when a or c has no joint, or several
        // candidates both lead to the missing-beam popup.
        if (candidates.Count == 1)
        {
            Vector3 d = candidates[0];
            Vector3[] corners = new Vector3[] { a, b, c, d };

            // Planar allows a distance of 0.001 from the plane through a, b and c.
            if (Planar(corners))
            {
                GameObject wall = BuildWall(corners);
                ConnectWall(wall.GetComponent<Wall>());
                return true;
            }
            return false; // Points ne sont pas dans le meme plan
        }
        PopUpGestion.MissingBeam();
        return false;
    }


    /// <summary>
    /// Instantiates the prefab, gives it the distance between the points minus one joint width,
    /// aims it along to - from and places it at the midpoint.
    /// </summary>
    public GameObject ProceduralBuildComponent(GameObject go, Vector3 from, Vector3 to)
    {
        Vector3 diff = to - from;
        GameObject build = Instantiate(go);

        // From (0,0,0) to (2,0,0) with jointWidth 0.2, l = 2 - 0.2 = 1.8; the max keeps l at 0
        // when the points are closer than one joint width.
        float l = Mathf.Max(0, Mathf.Sqrt(diff.x * diff.x + diff.y * diff.y + diff.z * diff.z) - jointWidth);

        // Taille
        BuildComponent comp = build.GetComponent<BuildComponent>();
        // With a BuildComponent, the length goes into its render and collider scales and the
        // component is made kinematic; otherwise the transform's own y scale is stretched.
        if (comp)
        {
            comp.renderScale.y = l;
            comp.colliderScale.y = l;
            comp.SetKinematic(true);
        }
        else
        {
            Vector3 scale = build.transform.localScale;
            scale.y = l;
            build.transform.localScale = scale;
        }
        
        // Rotation
        float norm = diff.magnitude;
        // Asin gives an elevation between -90 and 90 degrees, and positive values are shifted by
        // -180, so angle_z never exceeds 0. Requires norm > 0.
        float angle_z = Mathf.Asin(diff.y / norm) / Mathf.PI * 180;
        float angle_x = Mathf.Atan2(diff.x, - diff.z) / Mathf.PI * 180 - 90;
        if (angle_z > 0)
            angle_z -= 180;
        // Both Rotate calls work in local space, so the second turns about the axis left by the
        // first, and their order matters.
        build.transform.Rotate(Vector3.left, angle_x);
        build.transform.Rotate(Vector3.forward, angle_z);

        // Placement
        build.transform.position = (from + to) / 2;
        return build;
    }

    /// <summary>
    /// Returns the first collider tagged Joint within 0.05 of pos, or null; with several joints in
    /// range, the winner depends on the order the physics query returns.
    /// </summary>
    public GameObject SphereAtPosition(Vector3 pos)
    {
        Collider[] allSpheres = Physics.OverlapSphere(pos, .05f);
        foreach (var sph in allSpheres)
            if (sph.tag.Equals("Joint"))
            {
                return sph.gameObject;
            }
        return null;
    }

    /// <summary>
    /// Returns the first object listed as adjacent by both joints, or null when either joint is
    /// missing or they share none.
    /// </summary>
    public GameObject ObjectFromTo(Vector3 from, Vector3 to)
    {
        GameObject sphFrom = SphereAtPosition(from);
        GameObject sphTo = SphereAtPosition(to);
        if (sphFrom && sphTo)
        {
            Connector c_from = sphFrom.GetComponent<Connector>();
            Connector c_to = sphTo.GetComponent<Connector>();
            foreach (GameObject go_from in c_from.GetAdjacents())
                foreach (GameObject go_to in c_to.GetAdjacents())
                    if (go_from.Equals(go_to))
                        return go_from;
            return null;
        }
        else
            return null;
    }

    /// <summary>
    /// Returns the world positions of the two ends of go along its local y axis, or null for a null
    /// object or when reading child 0 throws.
    /// </summary>
    public Vector3[] EndsOfNestedObject(GameObject go)
    {
        if (go)
        {
            try
            {
                // Half the child's y scale plus half a joint. If the child's y scale holds l = 1.8
                // with jointWidth 0.2, length = 0.9 + 0.1 = 1.0, half the original distance, so
                // with a unit scale on go the ends fall on the joint centers.
                float length = .5f * go.transform.GetChild(0).transform.localScale.y;
                length += jointWidth / 2;
                Vector3 start = go.transform.TransformPoint(new Vector3(0, -length, 0));
                Vector3 end = go.transform.TransformPoint(new Vector3(0, length, 0));
                return new Vector3[] { start, end };
            }
            catch
            {
                return null;
            }
        }
        else
            return null;
    }

    /// <summary>
    /// Does nothing while playing is set. The snapshot is taken before the wall is unlinked and
    /// destroyed, so it still contains the wall.
    /// </summary>
    public void DeleteWall(GameObject go)
    {
        if (!playing)
        {
            Wall w = go.GetComponent<Wall>();
            PushOldWorlds(go);
            foreach (Vector3 corner in w.corners)
                SphereAtPosition(corner).GetComponent<Connector>().RemoveConnected(go);
            Destroy(go);
        }
    }

    /// <summary>
    /// Unlinks the beam from the joints at its two ends, then destroys it immediately rather than
    /// at the end of the frame.
    /// </summary>
    public void DeleteBeam(GameObject go)
    {
        PushOldWorlds(go);
        Vector3[] t = EndsOfNestedObject(go);
        GameObject s1 = SphereAtPosition(t[0]);
        GameObject s2 = SphereAtPosition(t[1]);
        DeleteJoint(s1, go);
        DeleteJoint(s2, go);
        DestroyImmediate(go);
    }

    public void DeleteCable(GameObject cable)
    {
        PushOldWorlds(cable);
        foreach (GameObject go in cable.GetComponent<Cable>().Adjacents)
        {
            // Only adjacents carrying a ConfigurableJoint, as AddSpringJoint creates, are
            // unlinked: the object at that joint's connected body is removed from the adjacent's
            // Connector.
            ConfigurableJoint cj = go.GetComponent<ConfigurableJoint>();
            if(cj)
                DeleteJoint(go, cj.connectedBody.gameObject);
        }
        DestroyImmediate(cable);
    }

    /// <summary>
    /// Pops the newest entry and returns its saved world copy, still inactive, dropping the
    /// concerned object stored with it; returns null when the stack is empty.
    /// </summary>
    public GameObject PopOldWorld()
    {
        if (oldWorlds.Count > 0)
        {
            var pushed = oldWorlds[oldWorlds.Count - 1];
            oldWorlds.Remove(pushed);
            return pushed[0];
        }
        return null;
    }

    /// <summary>
    /// Destroys every saved world copy and empties the stack, so the returned count is 0.
    /// </summary>
    public int ClearOldWorlds()
    {
        foreach (var old in oldWorlds)
            Destroy(old[0]);
        oldWorlds.Clear();
        return oldWorlds.Count;
    }

    /// <summary>
    /// Bound to revert : revert to the oldest one. 
    /// </summary>
    private int oldWorldsBound = 50;

    /// <summary>
    /// Each entry holds [0], the inactive world copy, and [1], the object the change concerned,
    /// which is used to skip repeated snapshots.
    /// </summary>
    List<GameObject[]> oldWorlds = new List<GameObject[]>();

    private void PushOldWorlds(GameObject concerned)
    {
        // At 50 entries, the oldest copy is destroyed and dropped before a new one is added.
        if(oldWorlds.Count >= oldWorldsBound)
        {
            var todelete = oldWorlds[0];
            Destroy(todelete[0]);
            oldWorlds.Remove(todelete);
        }
        if (oldWorlds.Count > 0)
        {
            // The snapshot is skipped when the previous entry's object still exists, lies within
            // 0.05 of the new one, and has nearly the same rotation. It is also skipped when
            // (angle + 180) % 360 falls below 0.05, which happens only when Quaternion.Angle
            // reaches 180, its maximum.
            var beforeLastPushed = oldWorlds[oldWorlds.Count - 1][1];
            if(beforeLastPushed)
                if((beforeLastPushed.transform.position - concerned.transform.position).magnitude < .05f)
                    if(Quaternion.Angle(beforeLastPushed.transform.rotation, concerned.transform.rotation) < .05f ||
                       (Quaternion.Angle(beforeLastPushed.transform.rotation, concerned.transform.rotation) + 180) % 360 < .05f)
                        return;
        }

        // The copy is deactivated so it neither renders nor simulates; its name carries its
        // position on the stack.
        GameObject savedWorld = Instantiate(GameManager.Instance.World);
        savedWorld .SetActive(false);
        oldWorlds.Add(new GameObject[] { savedWorld, concerned });
        savedWorld.name = "World : " + oldWorlds.Count;
    }

    /// <summary>
    /// Three or fewer points are always planar; otherwise every point after the first three must
    /// lie within 0.001 of their plane.
    /// </summary>
    private bool Planar(Vector3[] points)
    {
        if (points.Length <= 3)
            return true;
        Plane pl = new Plane(points[0], points[1], points[2]);
        for (int i = 3; i < points.Length; i++)
            if (Mathf.Abs(pl.GetDistanceToPoint(points[i])) > .001f)
                return false;
            else
                continue;
        return true;
    }

    private static readonly int pointsInArc = 12;
    private static readonly float wallWidth = .05f;
    /// <summary>
    /// While set, DeleteWall ignores requests.
    /// </summary>
    public static bool playing = false;

    /// <summary>
    /// From the corner, L points to the previous corner and R to the next. Point i uses the
    /// direction of i*R + (12-i)*L, so i = 0 faces the previous corner and the sweep stops one step
    /// short of R. With L = (1,0,0) and R = (0,1,0), i = 6 gives (6,6,0), normalized to about
    /// (0.707,0.707,0).
    /// </summary>
    private Vector3[] PartCircle(Vector3 from, Vector3 l, Vector3 r)
    {
        Vector3 R = r - from;
        Vector3 L = l - from;
        List<Vector3> A = new List<Vector3>();
        // point entre Left et Right
        for(int i = 0; i < pointsInArc; i++)
        {
            Vector3 unit_dir = (i * R + (pointsInArc - i) * L).normalized;

            // Centre du mur est là où il faut le joint
            Vector3 pos_new_sphere = from + unit_dir * (jointWidth / 2);
            Collider[] col = Physics.OverlapSphere(pos_new_sphere, .05f);
            bool b = false; // On regarde s il y a poutre en face
            foreach(var c in col)
                if (c.transform.tag.Equals("Beam"))
                    b = true;
            // A point is dropped when any collider tagged Beam lies within 0.05 of it.
            if(!b) A.Add(pos_new_sphere);
        }
        return A.ToArray();
    }

    /// <summary>
    /// For each Beam adjacent to joint s, lists the end farther than 0.01 from s; the list is empty
    /// when s is null or has no Connector.
    /// </summary>
    private List<Vector3> OtherSpheresPosFrom(GameObject s)
    {
        List<Vector3> candidates = new List<Vector3>();
        if (s)
        {
            Connector c = s.GetComponent<Connector>();
            if (c)
                foreach (GameObject beam in c.GetAdjacents().ToArray())
                    if (beam.GetComponent<Beam>() != null)
                    {
                        Vector3[] ends = EndsOfNestedObject(beam);
                        if(ends != null)
                        {
                            if (Vector3.Distance(ends[0], s.transform.position) > .01f)
                                candidates.Add(ends[0]);
                            else
                                candidates.Add(ends[1]);
                        }
                    }
                    
        }
        return candidates;
    }

    private Vector3[] EndsInPlan(Vector3 A, Vector3 B, Vector3 C)
    {
        Plane plan = new Plane(A, B, C);
        GameObject[] Joints = GameObject.FindGameObjectsWithTag("Joint");
        List<Vector3> res = new List<Vector3>();
        foreach (var joint in Joints)
            if (Mathf.Abs(plan.GetDistanceToPoint(joint.transform.position)) < .01f)
                res.Add(joint.transform.position);
        return res.ToArray();
    }

    /// <summary>
    /// S'il n'y a pas de joint au 'pos', alors on le crée.
    /// </summary>
    private GameObject CheckAndInstantiateJoint(GameObject go, Vector3 pos)
    {
        // A new joint is kinematic and parented to Terrain with its world position kept; an
        // existing one is only moved onto pos.
        if(go == null)
        {
            go = Instantiate(ResourceManager.Instance.JointPrefab);
            go.transform.SetParent(GameObject.FindGameObjectWithTag("Terrain").transform, true);
            go.GetComponent<Rigidbody>().isKinematic = true;
        }
        go.transform.position = pos;

        // A joint at ground height (|y| < 0.01), new or existing, is frozen in place and given
        // mass 1500 as an anchor.
        if(Mathf.Abs(pos.y) < .01f)
        {
            go.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
            go.GetComponent<Rigidbody>().mass = 1500;
        }
        return go;
    }

    private void DeleteJoint(GameObject sphere, GameObject beam)
    {
        sphere.GetComponent<Connector>().RemoveConnected(beam);
    }
}
