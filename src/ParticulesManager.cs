/*
 * Spawns the win effect under the player and the explosion effect under the explosion zone,
 * keeping the explosion instance so it can be grown and played later.
 */
using UnityEngine;

public class ParticulesManager : MonoBehaviour
{
    [SerializeField] GameObject explo;
    [SerializeField] GameObject win;
    [SerializeField] GameObject player;
    GameObject zoneExplo;

    public static ParticulesManager Instance;

    public GameObject Explo { get => explo; }
    public GameObject Win { get => win; }
    public Transform Playertransform { get => player.transform; }

    void Start()
    {
        Instantiate(Win, Playertransform);
        zoneExplo = Instantiate(Explo, GameManager.Instance.ZoneExplo.transform);
        UIManager.Instance.setLeaves();
    }
    void Awake()
    {
        Instance = this;
    }

    public void ExpandZoneExplo()
    {
        // GetComponentInChildren checks the object itself first, so the instance root grows by 0.3
        // per axis on each call, for example from 1 to 1.3 to 1.6.
        zoneExplo.GetComponentInChildren<Transform>().localScale += new Vector3(.3f, .3f, .3f);
    }

    public void PlayExplosion()
    {
        zoneExplo.GetComponent<ParticleSystem>().Play();
    }

}
