using System.IO;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class WorldSaver : MonoBehaviour
{
    private static WorldSaver instance;     //instance od the world saver

    public static WorldSaver Instance       //setups the instance
    {
        get { return instance; }
    }

    private void Awake()        //Setups the instance
    {
        instance = this;
    }

    public void LoadWorld(string thePath)       //Method to load the selecte .json file
    {
        UIManager.loaded = true;        //flags that a world has been loaded

        if (GameManager.Instance.World != null)     //If there is a current world destroy it
        {
            GameManager.Instance.DestroyWorld();
            BuildHelper.Instance().ClearOldWorlds();
        }

        // A path without the extension gets it appended, so "level" opens "level.json".
        if (!thePath.EndsWith(".json"))     //Checks if the file has the correct extension
        {
            thePath += ".json";
        }

        Debug.Log("Loading file : " + thePath);

        try
        {
            string contents;
            using (FileStream stream = new FileStream(thePath, FileMode.Open))  //Open the file for reading
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    contents = reader.ReadToEnd();      //Puts all the file text in contents variable
                }
            }

            WorldData wd = JsonUtility.FromJson<WorldData>(contents);   //LOads the world data using the json utility

            // Only the file read and the parse are inside this try. Errors raised after the
            // coroutine's first yield do not reach the catch.
            StartCoroutine(LoadWorldDeffered(wd));      //Load the world deferred
        }

        catch (Exception e)     //In case of failure
        {
            Debug.LogError(e.Message);
            UIManager.Instance.ShowATH();
        }
    }

    private IEnumerator LoadWorldDeffered(WorldData wd)     //Coroutine to load world deffered
    {
        // These counters are rebuilt from the file below and give the extra allowance the limit
        // checks add, so they must start at zero.
        UIManager.actualBeam = 0;       //reasign values because is new terrain
        UIManager.actualCable = 0;
        UIManager.actualWall = 0;

        GameManager.Instance.DestroyWorld();        //remove previous world

        yield return new WaitForFixedUpdate();      //Wait until all components are defined

        Dictionary<int, GameObject> oldIDToNewGameObject = new Dictionary<int, GameObject>();       //Dictionary to know what is where

        // Cable.wait stays false for the whole load and is set back to true only after the
        // colliders are on and one more frame has passed.
        Cable.wait = false;     //Make a cable functional   

        GameObject world = Instantiate(ResourceManager.Instance.WorldPrefab);   //Instantiate a world
        world.name = "World";   //Named it as world

        BuildComponentData[] bcs = wd.buildComponents;  //get the world's data
        ConnectorData[] joints = wd.joints;
        WallData[] walls = wd.walls;
        GridData grid = wd.grid;

        GameManager.Instance.StepSize = wd.stepSize;    //setups the GameManager step size
        GameObject beamPrototype = ResourceManager.Instance.BeamPrefab;     //Gets the beam prototype from resources manager
        GameObject cablePrototype = ResourceManager.Instance.CablePrefab;   //Gets the cable prototype from resources manager
        GameObject jointPrototype = ResourceManager.Instance.JointPrefab;   //Gets the joint prototype from resources manager

        world.GetComponentInChildren<CubeGrid>().Init(grid.blPoint, grid.trPoint);     //inititalize the grid of the world

        // Beams and cables must be in the dictionary before joints are built, because each joint
        // looks up its connected components by their saved id.
        foreach (BuildComponentData bcd in bcs)     //for each build componet data on the file load individully and increment the values on the UIManager
        {
            if (bcd.isBeam)     //if it is a beam
            {
                InstantiateBuildComponent(beamPrototype, bcd, oldIDToNewGameObject);
                UIManager.actualBeam++;
            }
            else    //if it is a cable
            {
                InstantiateBuildComponent(cablePrototype, bcd, oldIDToNewGameObject);
                UIManager.actualCable++;
            }
        }

        foreach (ConnectorData junction in joints)      //for each joint data on the file load it
        {
            InstantiateJoint(jointPrototype, junction, oldIDToNewGameObject);
        }

        // This coroutine is not awaited. It waits a fixed update, so the constraints, scene setup
        // and locking below run before any wall exists. Walls are connected, and joints gather
        // adjacents, only after every wall is built.
        StartCoroutine(WallsAndJoints(walls, oldIDToNewGameObject, world)); //Coroutine to load walls

        WorldConstraints constraints = world.AddComponent<WorldConstraints>();      //Add components to the world
        constraints.MaxBeams = wd.maxBeams;
        constraints.MaxWalls = wd.maxWalls;
        constraints.MaxCables = wd.maxCables;

        UIManager.Instance.NewScene(world);     //Adds the scene to the interface elements

        // Walls are not in the dictionary yet at this point, because their coroutine is still
        // waiting for a fixed update.
        if (!wd.editable)
        {
            foreach (GameObject instance in oldIDToNewGameObject.Values)    //for each instance if it has a build component data lock it
            {
                BuildComponent bc = instance.GetComponent<BuildComponent>();

                if (bc)
                {
                    bc.Lock();
                }
            }
        }

        //if the file was created in the editor, it sometimes spawned a beam without meaning too (dont know why but it happens)
        //if it is a .json made by a script deletion of the false beam will not happen or false positives
        //wait sometimes but the easy way is to make it functional a bit of time after instantiate all elements
        yield return new WaitForSeconds(1);

        // Colliders were turned off in InstantiateBuildComponent. Turning them on only here keeps
        // newly placed components from colliding before all pieces are in place.
        foreach (GameObject instance in oldIDToNewGameObject.Values)        //for each instance activate its collider
        {
            Collider collider = instance.GetComponent<Collider>();

            if (collider)
            {
                collider.enabled = true;
            }
        }

        yield return 0;

        Cable.wait = true;      //Cable is back to normal state
    }

    private IEnumerator WallsAndJoints(WallData[] walls, Dictionary<int, GameObject> oldToNew, GameObject world)        //Coroutine to load walls
    {
        yield return new WaitForFixedUpdate();

        foreach (WallData wd in walls)      //for each wall data on the file
        {
            InstantiateWall(wd, oldToNew);      //instantiate it
            UIManager.actualWall++;     //and increment the value
        }

        foreach (Wall w in world.GetComponentsInChildren<Wall>())       //for each wall connect the nearest walls
        {
            BuildHelper.Instance().ConnectWall(w);
        }

        foreach (Connector joint in world.GetComponentsInChildren<Connector>())     //for each joint setup what is adjacent to it
        {
            joint.AddAdjsAndJoints();
        }
    }

    public void SaveWorld(string path)      //method to save current world
    {
        // An empty path returns before any file or folder is touched.
        if (path.Equals(""))        //if the path is empty nothing is made
        {
            Debug.Log("Empty path, no saving");
            return;
        }

        if (!path.EndsWith(".json"))    //check if the saved file will be created with the correct extension
        {
            path += ".json";
        }

        Debug.Log("Saving world at : " + path);

        string directory = new FileInfo(path).Directory.FullName;       //We check if the path exists
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        string c_file = "";     //String of data that will be written on the file which will be save in order to reconstruct the world

        GridData gd = new GridData(GameManager.Instance.Grid);      //Save major values

        GameObject[] beams = GameObject.FindGameObjectsWithTag("Beam");     //Find the beams on the world
        GameObject[] cables = GameObject.FindGameObjectsWithTag("Cable");   //Find the cables on the world
        GameObject[] walls = GameObject.FindGameObjectsWithTag("Wall");     //Find the walls on the world

        // Beams fill the first part of the array and cables follow at an offset of beams.Length,
        // e.g. 3 beams put the first cable at index 3.
        BuildComponentData[] bcs = new BuildComponentData[beams.Length + cables.Length];    //make an array of the saved BuildComponent
        
        for (int i = 0; i < beams.Length; i++)      //Generates data for the beams
        {
            Debug.Log("New beam data");
            bcs[i] = new BuildComponentData(beams[i]);
        }

        for (int i = 0; i < cables.Length; i++)     //Generates data for the cables
        {
            Debug.Log("New cable data");
            bcs[i + beams.Length] = new BuildComponentData(cables[i]);
        }

        WallData[] wds = new WallData[walls.Length];        //Make an array of the saved walls

        for(int i = 0; i < walls.Length; i++)       //Generate data
        {
            wds[i] = new WallData(walls[i]);
        }

        GameObject[] joints = GameObject.FindGameObjectsWithTag("Joint");       //Generates a save connection data
        ConnectorData[] conds = new ConnectorData[joints.Length];

        for(int i = 0; i < joints.Length; i++)      //Generates a save connection data
        {
            conds[i] = new ConnectorData(joints[i]);
        }

        // The constraints are read from the grid's parent, the world object that LoadWorldDeffered
        // gives a WorldConstraints. Saving needs that component to be present.
        WorldConstraints worldC = GameManager.Instance.Grid.transform.parent.GetComponent<WorldConstraints>();     
        GameManager.Instance.WorldConstraints = worldC;     //Copies the info of the data constraints to the current world

        WorldData wd = new WorldData(bcs, conds, wds, gd, GameManager.Instance.StepSize, worldC.MaxBeams, worldC.MaxWalls, worldC.MaxCables, worldC.Editable);   //Generates the save world data

        c_file += JsonUtility.ToJson(wd);   //Copies the json on the string

        // FileMode.Create replaces any file already at this path.
        using (FileStream stream = new FileStream(path, FileMode.Create))       //Create the generated json
        {
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(c_file);
            }
        }
        Debug.Log(c_file);      //Prompts the json data for debuging purposes
    }

    void InstantiateJoint(GameObject prototype, ConnectorData jd, Dictionary<int, GameObject> oldToNew)     //Function to instantiate joints
    {
        GameObject joint = Instantiate(prototype);      //loads the prefab
        joint.transform.position = jd.pos;      //Applies the correct position

        // Joints within 0.01 of height zero count as resting on the ground and get their position
        // frozen; y = 0.005 is frozen, y = 0.02 is not.
        if (Mathf.Abs(jd.pos.y) < 0.01f)        //If the joints are on the ground apply the correct constrains
        {
            joint.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
        }

        Connector connector = joint.GetComponent<Connector>();      //apply the data on the correct instance
        foreach (int instanceID in jd.connected)
        {
            GameObject adj;
            // An id missing from the dictionary leaves adj null, and that null is still passed to
            // AddAdj.
            oldToNew.TryGetValue(instanceID, out adj);
            connector.AddAdj(adj);
        }

        // Dictionary.Add throws if two saved objects share an id.
        oldToNew.Add(jd.id, joint);     //saves the instance in the dictionary
    }

    void InstantiateWall(WallData wd, Dictionary<int, GameObject> oldToNew)     //Function to instantiate walls
    {
        // Three corners build a triangular wall; any other count builds a regular wall.
        GameObject wall = wd.corners.Length == 3 ? BuildHelper.Instance().BuildWallTriangle(wd.corners) : BuildHelper.Instance().BuildWall(wd.corners);     //Loads from the prefab
        wall.transform.localPosition = wd.lpos;     //Applies the correct data
        wall.transform.rotation = wd.rot;
        // The loaded scale is shrunk by 1.5 percent, e.g. 2.0 becomes 1.97. The saved value is the
        // already shrunk scale, so each save and load repeats it: 2.0, then 1.97, then about
        // 1.940.
        wall.transform.localScale = wd.lscal * 0.985f;
        wall.GetComponent<Wall>().corners = wd.corners;

        oldToNew.Add(wd.id, wall);      //saves the instance in the dictionary
    }

    void InstantiateBuildComponent(GameObject prototype, BuildComponentData bd, Dictionary<int, GameObject> oldToNew)    //Function to instantiate BuildComponents
    {
        GameObject bc = Instantiate(prototype);     //loads the prefab
        bc.transform.position = bd.pos;     //Applies the correct position and rotation
        bc.transform.rotation = bd.rot;

        oldToNew.Add(bd.id, bc);       //saves the instance in the dictionary

        BuildComponent bComponent = bc.GetComponent<BuildComponent>();      //set the correct scale for the components
        bComponent.renderScale.y = bd.yScale;
        bComponent.colliderScale.y = bd.yScale;
        bComponent.SetKinematic(true);

        bc.GetComponent<Collider>().enabled = false;        //Comopnenst instantiated still dont have the old position, this helps to not mess up with the joints
    }
}

[Serializable]      //prepares to save the file for storage
public class WorldData
{
    public BuildComponentData[] buildComponents;
    public ConnectorData[] joints;
    public WallData[] walls;
    public GridData grid;
    public Vector3 stepSize;
    public int maxBeams;
    public int maxWalls;
    public int maxCables;
    public bool editable;

    public WorldData(BuildComponentData[] bc, ConnectorData[] joints, WallData[] walls, GridData grid, Vector3 step, int mB, int mW, int mC, bool edit)    //creates the data
    {
        this.buildComponents = bc;
        this.joints = joints;
        this.walls = walls;
        this.grid = grid;
        this.stepSize = step;
        this.maxBeams = mB;
        this.maxWalls = mW;
        this.maxCables = mC;
        this.editable = edit;
    }
}

[Serializable]      //prepares to save the BuildComponent's data on the file for storage
public class BuildComponentData
{
    public int id;
    public Vector3 pos;
    public Quaternion rot;
    public float yScale;
    public bool isBeam;

    public BuildComponentData(GameObject b)     //saves the data
    {
        // Instance ids only serve to relink objects within one file. On load each is mapped to a
        // newly created object through the dictionary.
        this.id = b.GetInstanceID();    //Saves the instanceID of the prefab, helps to relinks the instance
        this.pos = b.transform.position;    //position of the component
        this.rot = b.transform.rotation;    //rotation of the component
        // The height is taken from the BoxCollider, so every saved beam and cable needs one.
        this.yScale = b.GetComponent<BoxCollider>().size.y;     //cause of the bugs while instatiated, the scale must be saved asw welll
        
        // Anything without a Beam component is saved as a cable.
        this.isBeam = (b.GetComponent<Beam>() != null);     //check if the component is a beam or a cable
    }
}

[Serializable]      //Save's the joint data
public class ConnectorData
{
    public int id;      //instance id of the joint
    /// <summary>
    /// On load these ids are resolved against beams and cables only, since walls are built after
    /// the joints.
    /// </summary>
    public int[] connected;     //The joint holds the instance id for every connected component 
    public Vector3 pos;     //Fixed position for later need, due to bugs joint might be activated on different order

    public ConnectorData(GameObject j)      //Saves the joint data
    {
        this.id = j.GetInstanceID();
        List<GameObject> adjs = j.GetComponent<Connector>().GetAdjacents();     //gets the adjacents elements to the joint
        this.connected = new int[adjs.Count];
        for (int i = 0; i < adjs.Count; i++)        //Saves their instance id
        {
            this.connected[i] = adjs[i].GetInstanceID();
        }

        this.pos = j.transform.position;//gets the gameobject position
    }
}

[Serializable]      //Save's the wall's data
public class WallData
{
    public Vector3[] corners;       //walls need to store the corners
    public int id;      //instance id of the wall
    public Vector3 lpos;    //local position of the walls, use for reapearing the hirearchy with the father
    public Quaternion rot;  //rotation needs to be take
    public Vector3 lscal;   //local scale of the walls due to rotation changes

    public WallData(GameObject j)       //Saves the data
    {
        this.id = j.GetInstanceID();
        this.lpos = j.transform.localPosition;
        this.rot = j.transform.rotation;
        this.lscal = j.transform.localScale;
        this.corners = j.GetComponent<Wall>().corners;  //Gets the wall given corners
    }
}

[Serializable]      //Save's the grid data
public class GridData
{
    public Vector3 blPoint;     //Gets the main corners of the grid to generate the new one
    public Vector3 trPoint;

    public GridData(CubeGrid cg)        //Save's the data
    {
        this.blPoint = cg.Size.GetBottomLeftPoint();        
        this.trPoint = cg.Size.GetTopRightPoint();
    }
}
