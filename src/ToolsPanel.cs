/*
 * Drives the tool menu. Awake clones a template into one button per tool, stacked above the
 * template, and makes the panel's own button show or hide the expanded menu. AddListeners wires
 * each tool button to switch the player controller's mode and then close the menu, and
 * ClearListeners removes those handlers. SetState shows the selected sprite of the active tool on
 * the main image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ToolsPanel : MonoBehaviour
{
    [SerializeField] Sprite beam;
    [SerializeField] Sprite wall;
    [SerializeField] Sprite cable;
    [SerializeField] Sprite bomb;
    [SerializeField] Sprite wallTriangle;
    [SerializeField] Sprite selectedbeam;
    [SerializeField] Sprite selectedwall;
    [SerializeField] Sprite selectedcable;
    [SerializeField] Sprite selectedbomb;
    [SerializeField] Sprite selectedWallTriangle;
    [SerializeField] GameObject expandedTools;
    [SerializeField] GameObject imageTemplate;
    [SerializeField] Image image;

    /// <summary>
    /// Holds the five tool buttons so ClearListeners can reach them all.
    /// </summary>
    List<Button> buttons = new List<Button>();
    Button beamButton;
    Button wallButton;
    Button bombButton;
    Button cableButton;
    Button wallTriangleButton;

    void Awake()
    {
        GameObject b = GameObject.Instantiate(imageTemplate);
        b.SetActive(true);
        // Passing false keeps the clone's local layout values, so it lands at the template's
        // position within the same parent.
        b.transform.SetParent(imageTemplate.transform.parent, false);
        b.GetComponent<Image>().sprite = beam;
        beamButton = b.GetComponent<Button>();
        GameObject w = GameObject.Instantiate(imageTemplate);
        w.SetActive(true);
        w.transform.SetParent(imageTemplate.transform.parent, false);
        // Offsets are added to the template's anchored position, giving a column with beam at 0,
        // wall at 40, triangle wall at 80, cable at 120 and delete at 160.
        w.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 40);
        w.GetComponent<Image>().sprite = wall;
        wallButton = w.GetComponent<Button>();
        GameObject c = GameObject.Instantiate(imageTemplate);
        c.SetActive(true);
        c.transform.SetParent(imageTemplate.transform.parent, false);
        c.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 120);
        c.GetComponent<Image>().sprite = cable;
        cableButton = c.GetComponent<Button>();
        GameObject danger = GameObject.Instantiate(imageTemplate);
        danger.SetActive(true);
        danger.transform.SetParent(imageTemplate.transform.parent, false);
        danger.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 160);
        danger.GetComponent<Image>().sprite = bomb;
        bombButton = danger.GetComponent<Button>();
        GameObject t = GameObject.Instantiate(imageTemplate);
        t.SetActive(true);
        t.transform.SetParent(imageTemplate.transform.parent, false);
        t.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, 80);
        t.GetComponent<Image>().sprite = wallTriangle;
        wallTriangleButton = t.GetComponent<Button>();

        buttons.Add(beamButton);
        buttons.Add(wallButton);
        buttons.Add(bombButton);
        buttons.Add(cableButton);
        buttons.Add(wallTriangleButton);

        // This toggle is on the panel's own button, which is not in buttons, so ClearListeners
        // leaves it in place.
        gameObject.GetComponent<Button>().onClick.AddListener(() =>
         {
             expandedTools.SetActive(!expandedTools.activeSelf);
         }
        );
    }

    public void ClearListeners()
    {
        foreach(Button b in buttons)
        {
            if (b)
                b.onClick.RemoveAllListeners();
        }
    }
    /// <summary>
    /// Each tool button gets two handlers, run in order: switch mode, then close the menu. Calling
    /// this again without ClearListeners first adds a second set, so each click would run both
    /// twice.
    /// </summary>
    public void AddListeners()
    {
        beamButton.onClick.AddListener(() =>
        {
            // SetBuildingMode only records this state and returns to looking. The state is entered
            // on the next click on a target.
            GameManager.Instance.PlayerController.SetBuildingMode(new BuildingBeamState());
        }
        );
        wallButton.onClick.AddListener(() =>
        {
            GameManager.Instance.PlayerController.SetBuildingMode(new BuildingWallState());
        }
        );
        cableButton.onClick.AddListener(() =>
        {
            GameManager.Instance.PlayerController.SetBuildingMode(new BuildingCableState());
        }
        );
        wallTriangleButton.onClick.AddListener(() =>
        {
            GameManager.Instance.PlayerController.SetBuildingMode(new BuildingWallTriangleState());
        }
        );
        bombButton.onClick.AddListener(() =>
        {
            GameManager.Instance.PlayerController.DeleteMode();
        }
        );
        beamButton.onClick.AddListener(() =>
        {
            expandedTools.SetActive(false);
        }
        );
        wallButton.onClick.AddListener(() =>
        {
            expandedTools.SetActive(false);
        }
        );
        cableButton.onClick.AddListener(() =>
        {
            expandedTools.SetActive(false);
        }
        );
        bombButton.onClick.AddListener(() =>
        {
            expandedTools.SetActive(false);
        }
        );
        wallTriangleButton.onClick.AddListener(() =>
        {
            expandedTools.SetActive(false);
        }
        );
    }

    public void ResetImage()
    {
        image.sprite = beam;
    }

    public void SetState(PlayerState state)
    {
        // While looking, the controller's pending build tool is shown instead. So after the wall
        // tool is picked, the image stays on the selected wall sprite between builds.
        PlayerState s = (state.GetType() == typeof(LookingState)) ?
            GameManager.Instance.PlayerController.BuildingState : state;
        // Types are compared exactly, and a state type not listed below leaves the sprite
        // unchanged.
        if (s.GetType() == typeof(BuildingBeamState))
            image.sprite = selectedbeam;
        if (s.GetType() == typeof(BuildingWallState))
            image.sprite = selectedwall;
        if (s.GetType() == typeof(BuildingCableState))
            image.sprite = selectedcable;
        if (s.GetType() == typeof(DeletingState))
            image.sprite = selectedbomb;
        if (s.GetType() == typeof(BuildingWallTriangleState))
            image.sprite = selectedWallTriangle;
    }
}
