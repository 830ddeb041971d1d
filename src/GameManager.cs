/*
 * Acts as a shared hub, reached through Instance, which stays null until Awake has run. It holds
 * scene-wide settings and the current world. Assigning World also looks up that world's CubeGrid
 * among its children and the WorldConstraints on the world object itself, so Grid and
 * WorldConstraints always follow it. Snap maps positions onto the StepSize lattice that CubeGrid
 * uses to place its markers.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    [SerializeField]
    private GameObject camera;
    [SerializeField]
    private GameObject zoneExplo;
    [SerializeField]
    private float timeToValidate = 10;

    private GameObject world;
    private CubeGrid grid;
    private WorldConstraints worldConstraints;
    private Vector3 stepSize = Vector3.one;
    private OrbitalPlayerController playerController;

    public GameObject Camera { get => camera; }
    public GameObject ZoneExplo { get => zoneExplo; }
    public float TimeToValidate { get => timeToValidate; }
    public CubeGrid Grid { get => grid; }
    public WorldConstraints WorldConstraints { get => worldConstraints; set => worldConstraints = value; }
    public Vector3 StepSize { get => stepSize; set => stepSize = value; }
    /// <summary>
    /// Returns the largest step component: a step of (0.5,2,1) gives 2.
    /// </summary>
    public float MaxStepSize { get => Mathf.Max(stepSize.x, stepSize.y, stepSize.z); }
    public OrbitalPlayerController PlayerController { get => playerController; set => playerController = value; }

    // Le monde courant : sa grille et ses contraintes le suivent
    public GameObject World
    {
        get => world;
        set
        {
            world = value;
            // Assigning a null or destroyed world gives a null Grid and null WorldConstraints.
            grid = world ? world.GetComponentInChildren<CubeGrid>() : null;
            worldConstraints = world ? world.GetComponent<WorldConstraints>() : null;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    // Le point de la grille le plus proche
    public Vector3 Snap(Vector3 p)
    {
        // Each axis is rounded to a whole number of steps. With a step of (0.5,1,1), the point
        // (1.3,0.74,2) gives 2.6 → 3 → 1.5, 0.74 → 1 and 2 → 2, so the result is (1.5,1,2). Halves
        // round to even, so 2.5 becomes 2.
        return new Vector3(Mathf.Round(p.x / stepSize.x) * stepSize.x,
            Mathf.Round(p.y / stepSize.y) * stepSize.y,
            Mathf.Round(p.z / stepSize.z) * stepSize.z);
    }

    public void DestroyWorld()
    {
        if (world)
        {
            // Unity's Destroy takes effect only after the current frame's updates, so the World
            // assignment below is what clears the references right away.
            Destroy(world);
        }
        // Going through the property also clears Grid and WorldConstraints.
        World = null;
    }
}
