/*
 * Drives the game's menus, the in-game HUD (ATH), the score panel and the pause panel, and is
 * reachable through the static Instance set in Awake. A world comes from a save file through
 * WorldSaver, or is built from the x, y and z step sizes typed on the LOAD panel. Either way it
 * reaches NewScene(GameObject), which clears and then re-adds the HUD button listeners. The undo
 * button swaps in a world popped from BuildHelper through a coroutine. Each frame the
 * grid-expansion arrows are placed around the grid, and the camera pose is recorded for Recenter
 * and ResetCam. The static counters for beams, walls and cables are subtracted from the world's
 * limits when the counts are shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Slider = UnityEngine.UI.Slider;
using System.IO;
using System.Linq;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Buttons whose listeners ClearListeners removes. Listeners added in Start to buttons outside
    /// this list stay in place across scenes.
    /// </summary>
    private List<Button> buttons = new List<Button>();
    public static UIManager Instance;
    
    [Header("BG panel")] [SerializeField] private GameObject BG;
    
    [Header("Menu panel")] 
    [SerializeField] private GameObject MAIN;
    [SerializeField] private Button exit;
    [SerializeField] private Button dosButton;
    [SerializeField] private Button pedagoSite;
    [SerializeField] private Button levelSelect;
    [SerializeField] private Button quit;
    [SerializeField] private Button pro;
    
    [Header("LOAD panel")] 
    [SerializeField] private GameObject LOAD;
    [SerializeField] private InputField x;
    [SerializeField] private InputField y;
    [SerializeField] private InputField z;
    [SerializeField] private Button generateButton;
    [SerializeField] private Button importButton;
    
    [Header("Score Panel")] 
    [SerializeField] private GameObject scorePanel;
    [SerializeField] private Image scoreImage;
    [SerializeField] private Text beamsText;
    [SerializeField] private Text wallsText;
    [SerializeField] private Text cablesText;
    
    [Header("ATH panel")] 
    [SerializeField] private GameObject ATH;
    [SerializeField] private ToolsPanel expandTools;
    [SerializeField] private Button up, antiup;
    [SerializeField] private Button ctrl_z;
    [SerializeField] private Button play;
    [SerializeField] private Button revert;
    [SerializeField] private Button recenterButton;
    [SerializeField] private Button pause;
    [SerializeField] private Button slowMo;
    
    [Header("World space")] 
    [SerializeField] private Button left, right, back, forward;
    [SerializeField] private Button antileft, antiright, antiback, antifwd;


    [Header("Pause panels")] 
    [SerializeField] private Button save;
    [SerializeField] private Text maxBeams; 
    [SerializeField] private Text maxWalls;
    [SerializeField] private Text maxCables;
    [SerializeField] private Toggle editToggle;
    [SerializeField] private Button load;
    [SerializeField] private Text nameFile;

    [Header("Other")] 
    [SerializeField]
    private GameObject Player;
    [SerializeField]
    private GameObject beamsTheme;
    [SerializeField]
    private GameObject proTheme;
    [SerializeField] private Material skyboxNormal;
    [SerializeField] private Material skyboxPro;
    [SerializeField] private Text textEnvironnement;
    [SerializeField] private GameObject ball;
    [SerializeField] private Material matBeams;
    [SerializeField] private Material matPro;
    
    /// <summary>
    /// Filled in Start in the order left, right, forward, back, in step with scaleArrow, which
    /// holds each arrow's starting scale at the same index.
    /// </summary>
    private List<GameObject> expandButton;
    public ToolsPanel ToolsPanel => expandTools;
    private List<Vector3> scaleArrow;

    public List<GameObject> ExpandButton => expandButton;

    private bool alreadyFail;
    private bool validated = false;
    private bool basePositionSet = false;
    private bool worldGen = false;

    /// <summary>
    /// Pose used by ResetCam. The posBase group is the pose used by Recenter, and ResetCam
    /// overwrites it with this one.
    /// </summary>
    private Vector3 posReset;
    private Vector3 posResetZoom;
    private Quaternion posResetRot;

    private Vector3 posBase;
    private Quaternion poseBaseRot;
    private Vector3 poseBaseZoom;

    private GameObject leaves;

    private string pathSave;
    /// <summary>
    /// Counts of parts in use, shared by all code through the class; RefreshConstraints subtracts
    /// them from the limits and ResetValuesActual sets them back to zero.
    /// </summary>
    public static int actualBeam = 0;
    public static int actualWall = 0;
    public static int actualCable = 0;
    public static bool loaded = false;

    TestingState TS = new TestingState();  
    
    public Vector3 PosBase
    {
        get => posBase;
        set => posBase = value;
    }

    public Quaternion PoseBaseRot
    {
        get => poseBaseRot;
        set => poseBaseRot = value;
    }

    public Vector3 PoseBaseZoom
    {
        get => poseBaseZoom;
        set => poseBaseZoom = value;
    }

    /// <summary>
    /// Parses with the current culture, raises results below 0.5 to 0.5, and returns 2 when parsing
    /// fails. For example "0.2" gives 0.5 and "abc" gives 2.
    /// </summary>
    private float FloatFromText(string text)
    {
        try
        {
            var a = float.Parse(text);
            return a > 0.5f ? a : 0.5f;
        }
        catch
        {
            return 2;
        }
    }

    private void ClearListeners()
    {
        expandTools.ClearListeners();
        // The Where filter uses Unity's bool test, which skips destroyed buttons.
        foreach (var b in buttons.Where(b => b))
        {
            b.onClick.RemoveAllListeners();
        }
    }
    
    private void AddListeners()
    {
        up.onClick.AddListener(() => { GameManager.Instance.Grid.Expand(Vector3.up); });
        left.onClick.AddListener(() => { GameManager.Instance.Grid.Expand(Vector3.left); });
        right.onClick.AddListener(() => { GameManager.Instance.Grid.Expand(Vector3.right); });
        back.onClick.AddListener(() => { GameManager.Instance.Grid.Expand(Vector3.back); });
        forward.onClick.AddListener(() => { GameManager.Instance.Grid.Expand(Vector3.forward); });

        ctrl_z.onClick.AddListener(() =>
        {
            // Undo is ignored while the player is in TestingState. Any exception from popping the
            // old world shows the can't-go-back popup instead.
            if (GameManager.Instance.PlayerController.GetState().GetType() != typeof(TestingState))
            {
                try
                {
                    var ow = BuildHelper.Instance().PopOldWorld();
                    if (ow)
                    {
                        GameManager.Instance.PlayerController.BackToLooking();
                        StartCoroutine(DeferredNewWorld(ow));
                    }
                }
                catch
                {
                    PopUpGestion.CantBack();
                }
            }
        });

        expandTools.AddListeners();
    }

    /// <summary>
    /// The limits are read before the current world is destroyed, because they are copied onto the
    /// restored world. Waiting one fixed update lets Unity's deferred Destroy finish before the old
    /// world is switched on. Outlines left on the snapshot are turned off, and joints without a
    /// connected body are removed. The grid is redrawn only after World points at the restored
    /// object.
    /// </summary>
    private System.Collections.IEnumerator DeferredNewWorld(GameObject ow)
    {
        var wc = GameManager.Instance.World.GetComponent<WorldConstraints>();
        var mb = wc.MaxBeams;
        var mw = wc.MaxWalls;
        var mc = wc.MaxCables;
        
        Destroy(GameManager.Instance.World);
        yield return new WaitForFixedUpdate();
        foreach (var outline in ow.GetComponentsInChildren<Outline>())
        {
            outline.enabled = false;
        }

        foreach (var joint in ow.GetComponentsInChildren<Joint>())
        {
            if (joint.connectedBody == default)
            {
                Destroy(joint);
            }
        }
        
        ow.SetActive(true);
        var replacementWc = ow.GetComponent<WorldConstraints>();
        replacementWc.MaxBeams = mb;
        replacementWc.MaxWalls = mw;
        replacementWc.MaxCables = mc;
        GameManager.Instance.World = ow;
        GameManager.Instance.Grid.RedrawGrid();
        yield return 0;
    }

    private void Import()
    {
        NewScene(nameFile.text);
    }
    
    
    /// <summary>
    /// Builds the path in the Save folder under Application.dataPath from the name exactly as
    /// given.
    /// </summary>
    public void NewScene(string fileName) {
        string path = Application.dataPath + "/Save/" + fileName;
        LoadWorld(path);
    }
    

    private void LoadWorld(string s)
    {
        // The HUD is shown before WorldSaver loads, so it is already visible when the world
        // appears.
        ShowATH();
        WorldSaver.Instance.LoadWorld(s);
    }
    
    /// <summary>
    /// Sets the grid step to the typed sizes, starts a CubeGrid at the origin sized 2 by 2 by 2,
    /// and adds a WorldConstraints wired to the pause panel texts. It then hands the world to
    /// NewScene(GameObject), which sets those same fields again.
    /// </summary>
    private void NewScene(float x, float y, float z)
    {
        var newWorld = Instantiate(ResourceManager.Instance.WorldPrefab);
        GameManager.Instance.StepSize = new Vector3(x, y, z);
        newWorld.GetComponentInChildren<CubeGrid>().Init(Vector3.zero, new Vector3(2, 2, 2));
        var WC = newWorld.AddComponent<WorldConstraints>();
        WC.beamsText = maxBeams;
        WC.wallsText = maxWalls;
        WC.cablesText = maxCables;
        WC.editable = editToggle;
        Cable.wait = true;
        NewScene(newWorld);
    }

    private void Awake()
    {
        Instance = this;
    }

    public void ShowMessage(string message)
    {
        BG.SetActive(false);
    }
    
    // Start is called before the first frame update
    void Start()
    {
        
        // Both lists must exist before the Add calls below; ExpandButton returns the same list as
        // expandButton.
        expandButton = new List<GameObject>();
        scaleArrow = new List<Vector3>();

        load.onClick.AddListener(() => { Import(); });
        
        generateButton.onClick.AddListener(() => {
            NewScene(FloatFromText(x.text), FloatFromText(y.text), FloatFromText(z.text));
        });
        
        levelSelect.onClick.AddListener(()=> {Import();});
        importButton.onClick.AddListener(()=> {Import();});
        save.onClick.AddListener(()=> {Saving();});

        dosButton.onClick.AddListener(() =>
        {
            Application.OpenURL("https://studio.example/");
        });
        
        pedagoSite.onClick.AddListener(() =>
        {
            Application.OpenURL("https://www.notionsstructures.be/les-notions/contreventement/comprendre/");
        });
        
        quit.onClick.AddListener(() =>
        {
            Application.Quit();
        });
        
        // Only these buttons are cleared by ClearListeners. Of them, AddListeners re-wires up,
        // left, right, back, forward and ctrl_z.
        buttons.Add(up);
        buttons.Add(left);
        buttons.Add(right);
        buttons.Add(back);
        buttons.Add(forward);
        buttons.Add(antiup);
        buttons.Add(antileft);
        buttons.Add(antiright);
        buttons.Add(antiback);
        buttons.Add(antifwd);
        buttons.Add(ctrl_z);
        
        ExpandButton.Add(left.gameObject);
        ExpandButton.Add(right.gameObject);
        ExpandButton.Add(forward.gameObject);
        ExpandButton.Add(back.gameObject);
        // Scales are stored in the same order as ExpandButton, so ResetscaleDirection can restore
        // each arrow by index.
        scaleArrow.Add(left.gameObject.transform.localScale);
        scaleArrow.Add(right.gameObject.transform.localScale);
        scaleArrow.Add(forward.gameObject.transform.localScale);
        scaleArrow.Add(back.gameObject.transform.localScale);
    }


    public void Saving()
    {
        try
        {
            // A file name of bridge gives Save/bridge.json under Application.dataPath.
            pathSave = Application.dataPath + "/Save/"+nameFile.text+".json";
        }
        catch
        {
            Directory.CreateDirectory(Application.dataPath + "/Save");
        }
        
        WorldSaver.Instance.SaveWorld(pathSave);
    }

    private void ResetscaleDirection()
    {
        int index = 0;
        foreach (GameObject arrow in expandButton)
        {
            // Relies on scaleArrow and expandButton sharing order and length.
            arrow.transform.localScale = scaleArrow[index];
            index++;
            arrow.SetActive(false);
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        var grid = GameManager.Instance.Grid;
        if (grid != null && grid.Size != null)
        {
            // Worked example with bottomLeft x and z at 0, topRight x and z at 4, and both sizes
            // 4: largeur and hauteur are 2. back goes to (1.5, 0, -0.5), forward to (1.5, 0, 3.5),
            // left to (-0.5, 0, 1.5) and right to (3.5, 0, 1.5). Each is scaled by StepSize, so
            // grid cells map to world units.
            var bottomLeft = grid.Size.GetBottomLeftPoint();
            var topRight = grid.Size.GetTopRightPoint();

            int sizeX = grid.Size.X;
            int sizeZ = grid.Size.Z;
            float hauteur = bottomLeft.z + (sizeZ / 2f);
            float largeur = bottomLeft.x + (sizeX / 2f);

            back.transform.position = Vector3.Scale(new Vector3(largeur - 0.5f, 0.0f, bottomLeft.z - 0.5f),
                GameManager.Instance.StepSize);
            forward.transform.position = Vector3.Scale( new Vector3(largeur - 0.5f, 0.0f, topRight.z - 0.5f),
                GameManager.Instance.StepSize);
            left.transform.position = Vector3.Scale(new Vector3(bottomLeft.x - 0.5f, 0.0f, hauteur - 0.5f),
                GameManager.Instance.StepSize);
            right.transform.position = Vector3.Scale(new Vector3(topRight.x - 0.5f, 0, hauteur - 0.5f),
                GameManager.Instance.StepSize);

            // The anti arrows sit a quarter cell inside the matching arrows. With the same
            // numbers, antiback is at z -0.25 and antifwd is at z 3.25.
            antiback.transform.position = Vector3.Scale(new Vector3(largeur - 0.5f, 0.0f, bottomLeft.z - 0.25f),
                GameManager.Instance.StepSize);
            antifwd.transform.position = Vector3.Scale(new Vector3(largeur - 0.5f, 0.0f, topRight.z - 0.75f),
                GameManager.Instance.StepSize);
            antileft.transform.position = Vector3.Scale(new Vector3(bottomLeft.x - 0.25f, 0.0f, hauteur - 0.5f),
                GameManager.Instance.StepSize);
            antiright.transform.position = Vector3.Scale(new Vector3(topRight.x - 0.75f, 0, hauteur - 0.5f),
                GameManager.Instance.StepSize);
        }
        
        // Once a world exists and the camera has moved and turned away from the pose stored by
        // NewScene, that pose is recorded as both the base and the reset pose. Nothing here clears
        // basePositionSet, so this happens once.
        if (worldGen && GameManager.Instance.Camera.transform.position != PosBase && Player.transform.rotation != PoseBaseRot && !basePositionSet)
        {
            basePositionSet = true;
            PosBase = GameManager.Instance.Camera.transform.position;
            PoseBaseRot = Player.transform.rotation;
            poseBaseZoom = CameraHandler.Instance.Cam.transform.localPosition;

            posReset = PosBase;
            posResetRot = PoseBaseRot;
            posResetZoom = PoseBaseZoom;

        }

    }
    
    /// <summary>
    /// Exactly one of play and revert is visible.
    /// </summary>
    public void SwitchPlayRevert(bool playMode)
    {
        play.gameObject.SetActive(!playMode);
        revert.gameObject.SetActive(playMode);
    }
    
    public void ShowATH()
    {
        ATH.SetActive(true);
        MAIN.SetActive(false);
        expandTools.gameObject.SetActive(true);
        ctrl_z.gameObject.SetActive(true);
        up.gameObject.SetActive(true);
        recenterButton.gameObject.SetActive(true);
        pause.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the HUD buttons that ShowATH turns on, but leaves the ATH panel itself and MAIN
    /// unchanged.
    /// </summary>
    public void HideATH()
    {
        expandTools.gameObject.SetActive(false);
        ctrl_z.gameObject.SetActive(false);
        up.gameObject.SetActive(false);
        recenterButton.gameObject.SetActive(false);
        pause.gameObject.SetActive(false);
    }

    public void RefreshConstraints(GameObject terrain)
    {
        var wc = GameManager.Instance.WorldConstraints;

        var beamConstraint = wc.BeamConstraint(terrain);
        var wallConstraint = wc.WallConstraint(terrain);
        var cableConstraint = wc.CableConstraint(terrain);

        // Each count shows element 0 minus the parts in use. For example {10, 8, 1} with
        // actualBeam 3 gives "Barres : 7". When loaded it becomes "Barres : 7/8" in white. A third
        // element other than 1 turns the text red.
        beamsText.text = "Barres : " + (beamConstraint[0]-actualBeam);
        wallsText.text = "Murs : " + (wallConstraint[0]-actualWall);
        cablesText.text = "Cables : " + (cableConstraint[0]-actualCable);
        
        if (loaded)
        {
            beamsText.text += beamConstraint[1] > 0 ? "/" + beamConstraint[1] : "";
            beamsText.color = beamConstraint[2] == 1 ? Color.white : Color.red;
            wallsText.text += wallConstraint[1] > 0 ? "/" + wallConstraint[1] : "";
            wallsText.color = wallConstraint[2] == 1 ? Color.white : Color.red;
            cablesText.text += cableConstraint[1] > 0 ? "/" + cableConstraint[1] : "";
            cablesText.color = cableConstraint[2] == 1 ? Color.white : Color.red;
        }
        // A world that breaks its constraints sets PopUpGestion.mat to false.
        if (!wc.Respects(terrain))
        {
            PopUpGestion.mat = false;
        }
        
    }

    public void NewScene(GameObject world)
    {
        // The camera is reset only after a base pose has been stored. The first scene, with
        // PosBase still zero, keeps the camera where it is.
        if (PosBase != new Vector3(0,0,0))
        {
            ResetCam();
        }
        foreach (var a in ExpandButton)
        {
            a.SetActive(true);
        }
        // Listeners are cleared before AddListeners, so loading scenes again does not stack
        // handlers on the same buttons.
        ClearListeners();
        ATH.SetActive(true);
        LOAD.SetActive(false);
        expandTools.ResetImage();
        world.name = "World";
        GameManager.Instance.World = world;
        world.SetActive(true);
        GameManager.Instance.PlayerController.enabled = true;
        var wc = world.GetComponent<WorldConstraints>();
        wc.beamsText = maxBeams;
        wc.wallsText = maxWalls;
        wc.cablesText = maxCables;
        wc.editable = editToggle;
        AddListeners();
        // Stores the current pose as the base. Update later compares against it to record the
        // settled pose once.
        PosBase = GameManager.Instance.Camera.transform.position;
        PoseBaseRot = Player.transform.rotation;
        worldGen = true;
    }
    
    public void SetScoreVisible(bool visible)
    {
        scorePanel.SetActive(visible);
    }

    public void SetFailed(bool failed)
    {
        if (failed)
        {
            scoreImage.color = Color.red;
            PopUpGestion.Lose();
        }
        else
        {
            scoreImage.color = Color.blue;
        }
            
    }

    public void SetScore(float score)
    {
        scoreImage.fillAmount = score;
        // The win popup fires only when the score rises from below 1 to 1 or more. Example: 0.8
        // then 1.0 wins, 1.0 again does nothing, and 0.9 then 1.0 wins again.
        if (score >= 1.0f && !validated)
        {
            scoreImage.color = Color.green;
            PopUpGestion.Win();
        }
        validated = score >= 1.0f;
    }

    public void SaveMap()
    {
        
    }
    
    public void Exit()
    {
        Debug.Log("exit");
        ResetValuesActual();
        GameManager.Instance.DestroyWorld();
    }

    /// <summary>
    /// Adds 1 to the parsed value, so "3" becomes "4". Text that fails to parse becomes "3", since
    /// 2 is used.
    /// </summary>
    public void AugmentNumber(string name)
    {
        switch (name)
        {
            case "x":
                x.text = (FloatFromText(x.text) + 1).ToString();
                break;
            case "y":
                y.text = (FloatFromText(y.text) + 1).ToString();
                break;
            case "z":
                z.text = (FloatFromText(z.text) + 1).ToString();
                break;
            default: break;
        }
    }

    public void DecreaseNumber(string name)
    {
        switch (name)
        {
            case "x":
                // The value is lowered only if the result stays above zero. For example "1" stays
                // "1", while "1.2" becomes "0.2" and then stays there, because it reads as 0.5.
                if (FloatFromText(x.text) - 1 > 0)
                {
                    x.text = (FloatFromText(x.text) - 1).ToString();
                }
                break;
            case "y":
                if (FloatFromText(y.text) - 1 > 0)
                {
                    y.text = (FloatFromText(y.text) - 1).ToString();
                }
                break;
            case "z":
                if (FloatFromText(z.text) - 1 > 0)
                {
                    z.text = (FloatFromText(z.text) - 1).ToString();
                }
                break;
        }
    }
    
    /// <summary>
    /// Resets the camera and arrows, then sets every dimension field back to 2.
    /// </summary>
    public void ResetValueDimension()
    {
        ResetCam();
        ResetscaleDirection();
        x.text = "2";
        z.text = "2";   
        y.text = "2";
    }

    /// <summary>
    /// Returns to the base pose and leaves it unchanged. ResetCam instead moves to the reset pose
    /// and copies it over the base pose.
    /// </summary>
    public void Recenter()
    {
        
        Player.transform.rotation = PoseBaseRot;
        GameManager.Instance.Camera.transform.position = PosBase;
        CameraHandler.Instance.Cam.transform.localPosition = PoseBaseZoom;
        
    }
    
    public void ResetCam()
    {
        Player.transform.rotation = posResetRot;
        GameManager.Instance.Camera.transform.position = posReset;
        CameraHandler.Instance.Cam.transform.localPosition = posResetZoom;
        PosBase = posReset;
        PoseBaseRot = posResetRot;
        PoseBaseZoom = posResetZoom;
    }

    /// <summary>
    /// setLeaves must have run first, because leaves is read here. The current state of the leaves
    /// picks the skybox, the label and the material for the ball and its first child. The label
    /// names the mode the player can switch to.
    /// </summary>
    public void TogglePro()
    {
        
        beamsTheme.SetActive(!beamsTheme.activeSelf);
        proTheme.SetActive(!proTheme.activeSelf);
        
        if (leaves.activeSelf)
        {
            leaves.SetActive(false);
            RenderSettings.skybox = skyboxPro;
            textEnvironnement.text = "Mode Beams";
            ball.GetComponent<Renderer>().material = matPro;
            ball.transform.GetChild(0).gameObject.GetComponent<Renderer>().material = matPro;
        }
        else
        {    
            RenderSettings.skybox = skyboxNormal;
            leaves.SetActive(true);
            textEnvironnement.text = "Mode Pro";
            ball.GetComponent<Renderer>().material = matBeams;
            ball.transform.GetChild(0).gameObject.GetComponent<Renderer>().material = matBeams;
        }
    }

    public void BackInTime()
    {
        TS.BackInTime();
    }

    /// <summary>
    /// Finds the spawned leaves object by name so that TogglePro can show or hide it.
    /// </summary>
    public void setLeaves()
    {
        leaves = GameObject.Find("Leaves(Clone)");
    }

    public static void ResetValuesActual()
    {
        actualBeam = 0;
        actualWall = 0;
        actualCable = 0;
    }

    /// <summary>
    /// Only shows or hides the slow-motion button.
    /// </summary>
    public void ToggleTime()
    {
        slowMo.gameObject.SetActive(!slowMo.gameObject.activeSelf);
        
    }
}
