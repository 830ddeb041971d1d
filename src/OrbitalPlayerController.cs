using UnityEngine;
using UnityEngine.EventSystems;



/// <summary>
/// This drives the state machine: state.Update picks the target, Interract handles clicks, and
/// Render draws, in that order each frame.
/// </summary>
public class OrbitalPlayerController : MonoBehaviour
{
    // Le copier de la caméra pour soulager les tests de collisions
    private GameObject terrainCopy;
    // La caméra et son script principal
    private CameraHandler cameraHandler;

    //Objet généré temporairement au render d'un raycast dans le passé, a supprimer a chaque frame
    private GameObject lastWorld;
    private float TimeCount = 0.5f;
    // Etat actuel du controleur
    private PlayerState state;
    // Etat lorsque le joueur examine la scene
    private LookingState looking;
    // Etat lorsque le joueur tente de construire quelque chose
    private BuildingState building;
    // Etat lorsque le joueur teste la simulation
    private TestingState testing;
    // Etat lorsque le joueur supprime un objet
    private DeletingState deleting;

    private bool slowmotion = false;
    private bool wait;

    /// <summary>
    /// Getter du building state
    /// </summary>
    public BuildingState BuildingState { get => building; }

    public CameraHandler CameraHandler { get => cameraHandler; }

    /// <summary>
    /// Initialisation du contrôleur, instancie toutes les ressources requises, le copier du terrain, les différents états du jeu
    /// </summary>
    // Start is called before the first frame update
    void Start()
    {
        // The pivot is centred on the grid. For example, Size.X 11 with step 1 gives x = (11 - 1)
        // × 1 / 2 = 5.
        CubeGrid grid = GameManager.Instance.Grid;
        // On centre l'origine de la caméra sur le centre de la scène, et calculé via le componsant
        // cube grid
        Vector3 offset = new Vector3((grid.Size.X - 1) * GameManager.Instance.StepSize.x / 2,
            0,
            (grid.Size.Z - 1) * GameManager.Instance.StepSize.z / 2);
        transform.position = offset;
        // On calcile le plus grand volume sur l'axe X, Y ou Z
        float longest = Mathf.Max(grid.Size.X, grid.Size.Y, grid.Size.Z);
        // On initialise la caméra avec sa position initiale, sont OrthoSize & son champ de vision
        cameraHandler = transform.GetChild(0).gameObject.GetComponent<CameraHandler>();
        cameraHandler.longest = longest;
        cameraHandler.Init();
        // On crée les différentes instances d'états possibles du joueur
        looking = new LookingState();
        building = new BuildingBeamState();
        testing = new TestingState();
        deleting = new DeletingState();
        // On initialise l'état initial
        state = looking;
        state.Enter();
    }

    /// <summary>
    /// A chaque update, on update le jeu en fonction de l'état actuel et on rendu les objets dessinables.
    /// </summary>
    void Update()
    {
        // This must run first, since Interract and Render below read the target it sets.
        state.Update(cameraHandler);

        // Supression des lignes se crées en continue
        Destroy(lastWorld);
        // SlowMo arms wait on its first call. After 0.5 s the timer fires SlowMo again with
        // slowmotion set, which starts the slowed test.
        if (wait)
        {
            TimeCount -= Time.deltaTime;
        }
        if (TimeCount <= 0)
        {
            wait = false;
            slowmotion = true;
            TimeCount = 0.5f;
            SlowMo();
        }
        // Clicks over UI elements are ignored so tool buttons do not also act on the scene.
        bool hover = EventSystem.current.IsPointerOverGameObject();
        // On intercepte les actions du joueur (sauf en cas d'interraction avec les boutons en bas à gauche)
        if (Input.GetMouseButtonDown(0) && !hover)
        {
            bool changeMode = state.Interract(); // Dans le cas où l'interraction est une construction, on doit rester dans cet état
                                                 // pour permettre de construire plusieurs points d'affilés sans spammer le bouton.
            if (changeMode)
            {
                if (state != null)
                    state.Exit();
                // A true result toggles between building and looking. From any other state it goes
                // to building.
                if (state is BuildingState)
                    state = looking;
                else
                    state = building;
                state.Enter();
            }
            
        }
        state.Render();
    }

    /// <summary>
    /// Méthode permettant de sortir de l'état actuel et de passer en état de construction.
    /// </summary>
    /// <param name="bs"></param>
    public void SetBuildingMode(BuildingState bs)
    {
        // This goes to looking, not building. The new building state is used on the next click on
        // a target.
        state.Exit();
        state = looking;
        building = bs;
        state.Enter();
        UIManager.Instance.SwitchPlayRevert(false);
    }

    /// <summary>
    /// Méthode permettant de sortir de l'état actuel et de passer en état de simulation.
    /// </summary>
    public void Simulate()
    {
        if (!(state is TestingState))
        {
            state.Exit();
            state = testing;
            state.Enter(); 
        }
        UIManager.Instance.SwitchPlayRevert(true);
    }

    /// <summary>
    /// Méthode permettant de sortir de l'état actuel et de passer en état de simulation ralentie.
    /// </summary>
    public void SlowMo()
    {
        // The first call returns to looking and starts the 0.5 s timer. The timed call enters
        // testing at 0.3 time scale.
        if (slowmotion)
        {
            if (!(state is TestingState))
            {
                Time.timeScale = 0.3f;
                // The fixed step is scaled with the time scale, based on the current frame's
                // deltaTime.
                Time.fixedDeltaTime = Time.deltaTime * 0.3f;
                state.Exit();
                state = testing;
                state.Enter();
            }
            UIManager.Instance.SwitchPlayRevert(true);
            slowmotion = false;
        }
        else
        {
            // Returning to looking resets timeScale to 1 before the delay starts.
            BackToLooking();
            wait = true;
        }
    }

    /// <summary>
    /// Méthode permettant de sortir de l'état actuel et de passer en état de supression d'un objet.
    /// </summary>
    public void DeleteMode()
    {
        if (!(state is DeletingState))
        {
            state.Exit();
            state = deleting;
            state.Enter();
            UIManager.Instance.SwitchPlayRevert(false);
        }
    }
    /// <summary>
    /// Méthode permettant de sortir de l'état actuel et de passer en état de d'examination.
    /// </summary>
    public void BackToLooking()
    {
        Time.timeScale = 1f;
        state.Exit();
        state = looking;
        state.Enter();
        UIManager.Instance.SwitchPlayRevert(false);
    }
    public PlayerState GetState()
    {
        return state;
    }
    //On initialise objet en singleton
    void Awake()
    {
        // Registered in Awake so other objects can reach the controller from their Start.
        GameManager.Instance.PlayerController = this;
    }

}
