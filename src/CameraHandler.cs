using UnityEngine;

/// <summary>
/// Une caméra "en orbite" autour de son centre. Elle permet de visualiser un endroit sous tous les angles.
/// Le centre est défini par l'objet de la scène qui possède cette caméra en composant.
/// Il est donc possible de chager le centre de l'orbite de la caméra en déplaçant le GameObject portant
/// le composant.
/// </summary>
public class CameraHandler : MonoBehaviour
{
    Camera cam;

    // Coefficient de vitesse horizontal de la caméra pour les inputs tactiles
    static readonly float cameraSpeedXTouch = 0.1f;
    // Coefficient de vitesse vertical de la caméra pour les inputs tactiles
    static readonly float cameraSpeedYTouch = -0.2f;
    // Coefficient de vitesse de la caméra pour les inputs souris
    static readonly float cameraSpeedMouse = 3f;

    // Coefficient de mouvement de la caméra pour les inputs souris
    static readonly float cameraMoveMouse = 5f;

    // Coefficient de mouvement de la caméra pour les inputs tactiles
    static readonly float cameraMoveTouch = 150f;

    // Coefficient de zoom pour les inputs tactiles
    static readonly float ZoomSpeedTouch = 0.08f;
    // Coefficient de zoom pour les inputs souris
    static readonly float ZoomSpeedMouse = 20f;

    // Volume maximal à englober par la caméra en mode sans interraction,
    // ie la longueur du coté le plus grand de la grille à rendre visible
    public float longest;

    // Offset actuel du zoom de la caméra
    static float offset = 0f;

    // Angle alpha spherique de la caméra
    private float alpha;
    // Angle theta spherique de la caméra
    private float theta;

    public static CameraHandler Instance;

    public float Alpha { get => alpha; }
    public Camera Cam { get => cam; }

    /// <summary>
    /// Initialisation de la caméra, au moment de l'instançiation du niveau
    /// </summary>
    public void Init()
    {
        // Distance scales with grid size. For example, MaxStepSize 2 and longest 10 give a local z
        // of -20.
        cam = GetComponent<Camera>();
        // On règle la position de la caméra à une distance du centre du niveau proportionnelle
        // à longest
        cam.transform.localPosition = new Vector3(0, 0, -GameManager.Instance.MaxStepSize * longest);
        // The static zoom offset is reset, so a new level starts unzoomed.
        cam.orthographicSize = 3;
        cam.fieldOfView = 75;
        alpha = -22.5f;
        theta = 25;
        offset = 0;
    }

    internal float GetOffset()
    {
        return offset;
    }

    internal Camera GetCamera()
    {
        return cam;
    }

    /// <summary>
    /// This state is shared by the touch pinch and the mouse pan, and is cleared whenever neither
    /// gesture is active.
    /// </summary>
    bool wasZoomingLastFrame; // utilisé pour le zoom car on doit comparer les position
                              // de l'input de la frame précédente a celui de la frame actuel
    Vector2[] lastZoomPositions; // Contient les positions sur l'écran des input précedents

    /// <summary>
    /// Méthode s'occupant de détecter les inputs tactiles pour la caméra et de les faire intéragir avec
    /// l'implémentation de la rotatation et de la translation.
    /// </summary>
    private void HandleTouch()
    {
        // One finger rotates and two fingers zoom and pan. Any other count cancels the two-finger
        // gesture so it restarts cleanly.
        switch (UnityEngine.Input.touchCount)
        {
            case 1:
                // Simple rotation
                float x1 = UnityEngine.Input.GetTouch(0).deltaPosition.x * cameraSpeedXTouch;
                float y1 = UnityEngine.Input.GetTouch(0).deltaPosition.y * cameraSpeedYTouch;
                RotateCamera(x1, y1);
                wasZoomingLastFrame = false;
                break;
            case 2:
                // Zoom + déplacement de la caméra
                Vector2[] touchPositions = { UnityEngine.Input.GetTouch(0).position,
                                                   UnityEngine.Input.GetTouch(1).position};
                // On the first two-finger frame, positions are only recorded, which avoids a jump
                // from stale positions.
                if (!wasZoomingLastFrame)
                {
                    lastZoomPositions = touchPositions;
                    wasZoomingLastFrame = true;
                }
                else
                {
                    // On calcule la distance entre les doigts et on la compare à la frame d'avant pour
                    // savoir si on rapproche ou on écarte les doigts -> zoom ou dézoom
                    var distEntreDoigt = Vector2.Distance(touchPositions[0], touchPositions[1]);
                    var lastDistEntreDoigt = Vector2.Distance(lastZoomPositions[0], lastZoomPositions[1]);
                    // This local offset is not the static field. Spreading the fingers gives a
                    // positive value, and ZoomCamera moves the camera forward.
                    var offset = distEntreDoigt - lastDistEntreDoigt;
                    ZoomCamera(offset, ZoomSpeedTouch);
                    // On calcule ensuite le déplacement des deux doigts de la frame d'avant et de la frame
                    // actuelle pour savoir dans quel sens et de combien translater la caméra
                    var lastMiddle = (lastZoomPositions[0] + lastZoomPositions[1]) / 2;
                    var middle = (touchPositions[0] + touchPositions[1]) / 2;
                    // Midpoints are scaled by 150 before being projected to world space at the
                    // near plane, to amplify the small pan.
                    OffsetCamera(new Vector2[] { lastMiddle * cameraMoveTouch, middle * cameraMoveTouch });
                    lastZoomPositions = touchPositions; 
                }
                break;
            default:
                wasZoomingLastFrame = false;
                break;
        }
    }


    /// <summary>
    /// Méthode s'occupant de détecter les inputs souris pour la caméra et de les faire intéragir avec
    /// l'implémentation de la rotatation et de la translation.
    /// </summary>
    private void HandleMouse()
    {
        float RotationX = UnityEngine.Input.GetAxis("Mouse X");
        float RotationY = UnityEngine.Input.GetAxis("Mouse Y");

        // Comportement pour la rotation en mode clic gauche
        if (UnityEngine.Input.GetMouseButton(0) && !UnityEngine.Input.GetMouseButton(1))
        {
            RotateCamera(RotationX * cameraSpeedMouse, -RotationY * cameraSpeedMouse);
            wasZoomingLastFrame = false;
        }
        // Comportement pour la translation en mode clic gauche + clic droit
        else if (UnityEngine.Input.GetMouseButton(0) && UnityEngine.Input.GetMouseButton(1))
        {
            // Left button alone rotates, and left plus right pans. The screen position is scaled
            // by 5 before projection.
            Vector2[] mousePosition = { UnityEngine.Input.mousePosition * cameraMoveMouse };
            // The first pan frame stores the position, so its offset is zero.
            if (!wasZoomingLastFrame)
            {
                lastZoomPositions = mousePosition;
                wasZoomingLastFrame = true;
            }       
            // On translate avec la position de la frame d'avant et de la frame actuelle
            // pour savoir dans quel sens et de combien translater la caméra
            OffsetCamera(new Vector2[] { lastZoomPositions[0], mousePosition[0] });
            lastZoomPositions = mousePosition;
        }
        else
        {
            wasZoomingLastFrame = false;
        }
        // Comportement pour le zoom
        float offset = UnityEngine.Input.GetAxis("Mouse ScrollWheel");
        ZoomCamera(offset, ZoomSpeedMouse);
    }
    /// <summary>
    /// Notre caméra est en orbite autour de son enfant. Il est donc nécessaire d'utiliser des angles
    /// sphériques pour calculer la rotation que nous devons lui appliquer.On fait tourner l'objet parent
    /// de la caméra qui par extension est centré au centre du niveau.
    /// </summary>
    /// <param name="alphaSpeed"> Vitesse de rotation sur l'axe horizontal</param>
    /// <param name="thetaSpeed"> Vitesse de rotation sur l'axe vertical</param>
    private void RotateCamera(float alphaSpeed, float thetaSpeed)
    {
        alpha += alphaSpeed;
        // C# % keeps the sign, so angles stay within (-360, 360).
        alpha %= 360;
        theta += thetaSpeed;
        theta %= 360;
        // Calcul de l'angle minimal de theta, en fonction de la position en y du centre de la caméra et de sa distance de celui ci
        float minTheta = Mathf.Asin(transform.parent.position.y / transform.localPosition.z) * Mathf.Rad2Deg + 5;
        // minTheta is asin(pivot y / local z) + 5°. With y = 0 it is 5°. With y = 5 and z = -10 it
        // is -30 + 5 = -25°. Theta is then capped at 80°.
        if (theta < minTheta)
            theta = minTheta;
        if (theta > 80)
            theta = 80;
    }

    /// <summary>
    /// Translate la position de l'endroit où pointe la caméra.
    /// </summary>
    /// <param name="speed"> Vitesse de déplacement sur l'axe horizontal</param>
    private void OffsetCamera(Vector2[] speed)
    {
        if (cam)
        {
            // comme pour les collisions, on projete une distance de profondeur dans l'espace à
            // l'écran pour savoir de combien se décaler
            var worldPosition = cam.ScreenToWorldPoint(new Vector3(speed[0].x, speed[0].y, cam.nearClipPlane));
            var worldOffset = (cam.ScreenToWorldPoint(new Vector3(speed[1].x, speed[1].y, cam.nearClipPlane))) - worldPosition;
            // Only the vertical component is kept, so panning only raises or lowers the orbit
            // centre. A move that would take it below y = 0 is refused, and the minimum theta is
            // re-clamped for the new height.
            worldOffset.x = 0;
            worldOffset.z = 0;
            // On empèche l'élevation du centre en dessous de 0 sur l'axe vertical
            // (pour éviter bizaare résultat de caméra)
			if ((transform.parent.position - worldOffset).y >= 0)
                transform.parent.position -= worldOffset;
            // On rotate avec 0 en paramètre pour recalculer la valeur de theta pour la nouvelle valeur de Y
            RotateCamera(0, 0);
        }
    }

    /// <summary>
    /// Méthode s'occupant d'effectuer le zoom
    /// </summary>
    /// <param name="offset"> Offset en fonction de l'input, obtenue par l'appelant</param>
    /// <param name="speed"> Vitesse de zoom</param>
    private void ZoomCamera(float offset, float speed)
    {
        // A zero input returns early, leaving the position and orthographic size untouched.
        if (offset == 0)
            return;
        if (cam)
        {
            // On se déplace sur l'axe de profondeur de la caméra pour zoomer
            var position = cam.transform.localPosition;
            // For example, a scroll of 0.1 × speed 20 moves 2 units along local z. The move is
            // applied only if z stays strictly between -100 and -1.
            position += (Vector3.forward * offset * speed);
            // Comme la caméra est enfant de l'objet hérarchique définissant le centre, on borne sur l'axe, pour ensuite 
            // modifier la position locale de l'enfant et non du parent.
            if (position.z < -1 && position.z > -100)
                cam.transform.localPosition = position;
            // The orthographic size changes even when the position move was refused by the bounds
            // above.
            cam.orthographicSize -= offset * speed;

        };
    }

    private void Update()
    {
        // WebGL always uses mouse input, even on touch-capable devices.
        if (UnityEngine.Input.touchSupported && Application.platform != RuntimePlatform.WebGLPlayer)
        {
            HandleTouch();
        }
        else
        {
            HandleMouse();
        }
    }

    // On utilise ici le fixed update car cela permet d'execter la rotation de la caméra à un rythme fixe
    // et donc de s'assurer d'un comportement constant. Dans l'éventualité où une inertie de rotation a été
    // implémentée, cela garantirait que cette inertie serait constante, et ne dépendrait pas des variations
    // d'affichage du jeu.
    private void FixedUpdate()
    {
        // Rotation is rebuilt from identity every fixed step, so alpha and theta are absolute and
        // never accumulate. Yaw is applied before pitch, and swapping the two calls changes the
        // orientation.
        transform.parent.rotation = Quaternion.identity;
        transform.parent.Rotate(new Vector3(0, alpha, 0), Space.World); // On rotate le parent qui est centré au centre du niveau
        transform.parent.Rotate(new Vector3(theta, 0, 0), Space.World);
    }
    // On fait intéragir la caméra avec son script principal pour le rendu en singleton
    void Awake()
    {
        // The last Awake wins if several handlers exist.
        Instance = this;
        cam = GetComponent<Camera>();
    }
}
