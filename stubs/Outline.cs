// Stand-in for the bought outline effect: a Behaviour that holds its colour and draws nothing.
using UnityEngine;

public class Outline : MonoBehaviour
{
    [SerializeField]
    private Color outlineColor = Color.white;

    public Color OutlineColor { get => outlineColor; set => outlineColor = value; }
}
