/*
 * Holds inspector-assigned prefabs and a wall material and exposes them read-only through a static
 * Instance, so other scripts can reach them without scene references.
 */
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
    public static ResourceManager Instance;

    [Header("Prefabs")]
    [SerializeField]
    private GameObject world;
    [SerializeField]
    private GameObject beam;
    [SerializeField]
    private GameObject hollowBeam;
    [SerializeField]
    private GameObject cable;
    [SerializeField]
    private GameObject hollowCable;
    [SerializeField]
    private GameObject marker;
    [SerializeField]
    private GameObject joint;
    
    [Header("Material")]
    [SerializeField]
    private Material wallMaterial;
    
    public Material WallMaterial { get => wallMaterial;}
    
    public GameObject WorldPrefab { get => world; }
    public GameObject BeamPrefab { get => beam; }
    public GameObject HollowBeamPrefab { get => hollowBeam; }
    public GameObject CablePrefab { get => cable; }
    public GameObject HollowCablePrefab { get => hollowCable; }
    public GameObject JointPrefab { get => joint; }
    public GameObject MarkerPrefab { get => marker; }
    /// <summary>
    /// Read from the joint prefab's X scale; TestingState multiplies it by 1.04 to get the distance
    /// a piece may move before it counts as displaced.
    /// </summary>
    public float JointRadius { get => joint.transform.localScale.x; }

    void Awake()
    {
        // If several instances exist, the last one to wake replaces the others.
        Instance = this;
    }
}
