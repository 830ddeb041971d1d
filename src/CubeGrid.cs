/*
 * Keeps a box of grid points, given by two corners in grid units, and shows one marker instance
 * per point, placed by multiplying its coordinates by the GameManager's StepSize. Init replaces
 * the box and redraws every marker, and Expand moves one corner outward and then goes through
 * Init. SetCenter snaps a position onto that lattice and paints the matching marker with the
 * current colour, turning the previous one back to white.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CubeGrid : MonoBehaviour
{
    [SerializeField]
    private Size size;
    [SerializeField]
    private List<GameObject> markers = new List<GameObject>();
    private Color color = Color.white;
    private GameObject center;

    public Size Size { get => size; }

    public void Init(Vector3 bottomLeft, Vector3 topRight)
    {
        size = new Size(bottomLeft, topRight);
        RedrawGrid();
    }

    // Un marqueur à chaque point de la grille
    public void RedrawGrid()
    {
        foreach (var marker in markers)
        {
            // Old markers are destroyed at once and the list is cleared, so a redraw never leaves
            // markers from the previous box.
            DestroyImmediate(marker);
        }
        markers.Clear();
        var bottomLeft = size.GetBottomLeftPoint();
        var topRight = size.GetTopRightPoint();
        // Upper corners are exclusive: corners (0,0,0) and (3,2,1) give 3*2*1 = 6 markers, at x =
        // 0, 1, 2, y = 0, 1 and z = 0.
        for (float i = bottomLeft.x; i < topRight.x; i++)
        {
            for (float j = bottomLeft.y; j < topRight.y; j++)
            {
                for (float k = bottomLeft.z; k < topRight.z; k++)
                {
                    var marker = Instantiate(ResourceManager.Instance.MarkerPrefab, transform);
                    // Grid coordinates become world positions through StepSize: point (2,1,0) with
                    // a step of (0.5,1,1) lands at (1,1,0).
                    marker.transform.position = Vector3.Scale(new Vector3(i, j, k), GameManager.Instance.StepSize);
                    markers.Add(marker);
                }
            }
        }
    }

    // Une rangée de points de plus dans cette direction
    public void Expand(Vector3 direction)
    {
        var bottomLeft = size.GetBottomLeftPoint();
        var topRight = size.GetTopRightPoint();
        for (int i = 0; i < 3; i++)
        {
            // A positive component raises the top corner, and any other value moves the bottom
            // corner by that amount, which changes nothing when it is zero. For example, (0,0,-1)
            // moves bottomLeft.z from 0 to -1, which adds one layer.
            if (direction[i] > 0)
            {
                topRight[i] += direction[i];
            }
            else
            {
                bottomLeft[i] += direction[i];
            }
        }
        Init(bottomLeft, topRight);
    }

    public void SetColor(Color c)
    {
        // Only the next SetCenter uses the new colour; the marker already lit keeps its old
        // colour.
        color = c;
    }

    // Le marqueur visé prend la couleur de la grille
    public void SetCenter(Vector3 p)
    {
        var snapped = GameManager.Instance.Snap(p);
        // The match allows a squared distance below 1e-4, so it finds markers within 0.01 units of
        // the snapped point. It gives null when no marker is there, and the m check skips
        // destroyed markers.
        var marker = markers.Find(m => m && (m.transform.position - snapped).sqrMagnitude < 1e-4f);
        // After a redraw, the old center is destroyed and tests false, so nothing is repainted.
        if (center && center != marker)
        {
            center.GetComponent<MeshRenderer>().material.color = Color.white;
        }
        center = marker;
        if (center)
        {
            center.GetComponent<MeshRenderer>().material.color = color;
        }
    }
}

[Serializable]
public class Size
{
    [SerializeField]
    private Vector3 bottomLeft;
    [SerializeField]
    private Vector3 topRight;

    public Size(Vector3 bottomLeft, Vector3 topRight)
    {
        this.bottomLeft = bottomLeft;
        this.topRight = topRight;
    }

    /// <summary>
    /// Gives the span in whole units, truncated toward zero: corners 0 and 2.5 give 2.
    /// </summary>
    public int X { get => (int)(topRight.x - bottomLeft.x); }
    public int Y { get => (int)(topRight.y - bottomLeft.y); }
    public int Z { get => (int)(topRight.z - bottomLeft.z); }

    public Vector3 GetBottomLeftPoint()
    {
        return bottomLeft;
    }

    public Vector3 GetTopRightPoint()
    {
        return topRight;
    }
}
