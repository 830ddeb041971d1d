/*
 * Runs a structure test. On entry the built terrain is hidden and a physics-enabled clone is
 * simulated under a rotating wind. Each frame the clone is compared with a snapshot taken on entry
 * to give a stability value. Low values first flag the structure as unstable, then as failed,
 * weakening joints and playing an explosion once. Exit destroys the clone and restores the
 * terrain, the grid, time scaling and popup flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestingState : PlayerState
{
    static readonly float windSpeed = .1f;

    private bool stable= true; 
    private GameObject trueTerrain;
    private GameObject grid;
    private GameObject testTerrain;
    
    private OrbitalPlayerController OPC = new OrbitalPlayerController();
    private Dictionary<GameObject, Vector3> lastPositions;
    private Dictionary<GameObject, Quaternion> lastRotations;
    private int lastJoints = 0;

    private float enterTime;

    private ParticleSystem Break;
    private bool once = false;

    private Vector3 windPosition;
    private Quaternion windRotation;
    
    
    public TestingState() : base()
    {
    }

    public override void Enter()
    {
        UIManager.Instance.HideATH();
        trueTerrain = GameManager.Instance.World.transform.Find("Terrain").gameObject;
        trueTerrain.SetActive(false);

        grid = GameManager.Instance.Grid.gameObject;

        Object.Destroy(testTerrain);
        // Only the clone is simulated, so the original layout is kept and can be cloned again.
        // Instantiate copies the original's inactive state, hence the explicit SetActive below.
        testTerrain = Object.Instantiate(trueTerrain);
        grid.SetActive(false);
        testTerrain.SetActive(true);
        SetAllKinematic(false);

        RegisterTerrainParameters();

        UIManager.Instance.SetScoreVisible(true);
        enterTime = Time.time;
        UIManager.Instance.SetScore(0);
        UIManager.Instance.RefreshConstraints(testTerrain);
        BuildHelper.playing = true;
        windPosition = testTerrain.GetComponentInChildren<WindZone>().gameObject.transform.position;
        windRotation = testTerrain.GetComponentInChildren<WindZone>().gameObject.transform.rotation;
    }

    public override void Exit()
    {
        UIManager.Instance.ShowATH();
        UIManager.Instance.SetFailed(false);
        UIManager.Instance.SetScoreVisible(false);
        Object.Destroy(testTerrain);

        if (trueTerrain)
        {
            trueTerrain.SetActive(true);
        }

        grid.SetActive(true);

        BuildHelper.playing = false;
        once = false;
        PopUpGestion.stable=true;
        PopUpGestion.mat = true;
        PopUpGestion.once = false;
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;

    }

    public override void Update(CameraHandler ch)
    { 
        WindZone wz = testTerrain.GetComponentInChildren<WindZone>();

        // Turns the wind 50 degrees per second; at 9 seconds, 450 % 360 gives 90.
        float r = (50*Time.time)%360;
        wz.windMain = windSpeed;
        
        wz.transform.localRotation = Quaternion.Euler(0, r, 0);

        //Stability
        var lp = lastPositions;
        var lr = lastRotations;
        var lj = lastJoints;
        
        // lp, lr and lj hold the entry snapshot. This call records the current state into the
        // fields, and the assignments after the comparison put the snapshot back, so every frame
        // is measured against entry.
        RegisterTerrainParameters();
        
        var close = ClosenessToLast(lp,lr,lj);

        lastPositions = lp;
        lastRotations = lr;
        lastJoints = lj;
        
                
        // Elapsed time over the validation time, e.g. 5 of 10 seconds gives 0.5.
        var score =(Time.time-enterTime)/ GameManager.Instance.TimeToValidate;
        UIManager.Instance.SetScore(score);
        
        if (close < .9f)
        {
            PopUpGestion.stable = false;
            if (close < .7f )
            {
                UIManager.Instance.SetFailed(true);
                foreach (var j in testTerrain.GetComponentsInChildren<Joint>())
                {
                    // Repeats every frame while closeness stays below 0.7, so it compounds: after
                    // two frames break forces are about 0.2 of their start.
                    j.breakForce *= .45f;
                }
                if (!once)
                {
                    once = true;
                    ParticulesManager.Instance.PlayExplosion();
                }
            }
        }

    }
    public override bool Interract()
    {
        return false;
    }

    public void Render()
    {

    }

    public void BackInTime()
    {
        this.Enter();
        testTerrain.GetComponentInChildren<WindZone>().gameObject.transform.position = windPosition;
        testTerrain.GetComponentInChildren<WindZone>().gameObject.transform.rotation = windRotation;
        this.OPC.SlowMo();
        UIManager.Instance.ToggleTime();
    }

    private void SetAllKinematic(bool newKinematic)
    {
        foreach (var r in testTerrain.transform.GetComponentsInChildren<Rigidbody>())
        {
            r.isKinematic = newKinematic;
        }
    }

    private void RegisterTerrainParameters()
    {
        lastPositions=new Dictionary<GameObject, Vector3>();
        lastRotations=new Dictionary<GameObject, Quaternion>();
        lastJoints = 0;

        foreach (var t in testTerrain.GetComponentsInChildren<Transform>())
        {
            if (!t.GetComponent<Cable>())
            {
                lastPositions.Add(t.gameObject, t.position);
                lastRotations.Add(t.gameObject, t.rotation);
                lastJoints += t.gameObject.GetComponents<Joint>().Length;
            }
        }
    }
    
    private float ClosenessToLast(Dictionary<GameObject,Vector3> positions, Dictionary<GameObject, Quaternion> rotations, int joints)
    {
        // Here the parameters are the entry snapshot and the fields are the current state, so
        // fewer joints now than at entry gives zero.
        if (joints > lastJoints)
        {
            return 0f;
        }

        float res = 1;
        
        foreach (var key in positions.Keys)
        {
            if ((-positions[key] + lastPositions[key]).magnitude>ResourceManager.Instance.JointRadius * 1.04f)
            {
                // Each piece moved beyond 1.04 joint radii subtracts an equal share; 3 of 50 moved
                // gives 1 - 3/50 = 0.94.
                res -= 1f / positions.Keys.Count;
            }
        }

        if (res < 0)
        {
            res = 0;
        }

        return res;
    }
}
