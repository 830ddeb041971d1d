/*
 * Shows one shared message panel from static methods and hides it two seconds later through the
 * countdown in Update. Start copies the inspector-assigned panel and text into static fields, so
 * the static methods work only after an instance has started. Win and Lose also call
 * UIManager.Instance.ToggleTime, but only on the first such call, guarded by once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpGestion : MonoBehaviour
{
    [SerializeField]
    private GameObject PopUpNOSTATIC;

    [SerializeField]
    private Text TextPopUpNOSTATIC;

    private static GameObject PopUp;

    private static Text TextPopUp;

    /// <summary>
    /// Reset to 2 after each hide. A new message while one is showing does not restart the
    /// countdown, so the panel hides when the running countdown ends.
    /// </summary>
    private static float TimeCount = 2;

    private static bool wait;

    private void Start()
    {
        PopUp = PopUpNOSTATIC;
        TextPopUp = TextPopUpNOSTATIC;
    }

    private void Update()
    {
        if (wait)
        {
            TimeCount -= Time.deltaTime;
            if (TimeCount <= 0)
            {
                PopUp.gameObject.SetActive(false);
                wait = false;
                TimeCount = 2;
            }
        }
    }

    public static void MissingBeam()
    {
        PopUp.gameObject.SetActive(true);
        TextPopUp.text = "Il manque une poutre";
        wait = true;
    }

    public static void LotOfBeam()
    {
        PopUp.gameObject.SetActive(true);
        TextPopUp.text = "Il y a déjà une poutre";
        wait = true;
    }

    /// <summary>
    /// In Win, mat and stable give the success text, mat alone gives the not-very-stable text, and
    /// a false mat gives the too-much-material text whatever stable is.
    /// </summary>
    public static bool mat = true, stable = true;
    public static bool once = false;

    public static void Win()
    {
        PopUp.gameObject.SetActive(true);
        if (mat && stable)
            TextPopUp.text = "C'est réussi";
        else if (mat && !stable)
            TextPopUp.text = "Cela tient mais ce n'est pas très stable";
        else
            TextPopUp.text = "Cela tient mais avec trop de matériaux";
        wait = true;
        if (!once)
        { 
            UIManager.Instance.ToggleTime();
            once = true;
        }
    }

    public static void Lose()
    {
        PopUp.gameObject.SetActive(true);
        TextPopUp.text = "Pas de chance. Recommence";
        wait = true;
        if (!once)
        { 
            UIManager.Instance.ToggleTime();
            once = true;
        }
    }

    public static void CantBack()
    {
        PopUp.gameObject.SetActive(true);
        TextPopUp.text = "Pas possible de retourner en arrière";
        wait = true;
    }
}
