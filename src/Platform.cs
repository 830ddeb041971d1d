/*
 * Each frame, resizes and recenters a platform under the grid's horizontal extent and thins the
 * fog in proportion to it. It also moves the player to the platform's center in x and z, keeping
 * the player's height.
 */
using UnityEngine;

public class Platform : MonoBehaviour {

    /// <summary>
    /// Fog density at start, used as the base that later densities are scaled from.
    /// </summary>
    private float baseFogDensity;

    private void Start()
    {
        baseFogDensity = RenderSettings.fogDensity;
    }

    void Update ()
    {
        CubeGrid grid = GameManager.Instance.Grid;
        if (grid && grid.Size != null)
        {
            // Update platform
            Vector3 from = Vector3.Scale(grid.Size.GetBottomLeftPoint(), GameManager.Instance.StepSize);
            // The top-right point minus one cell, scaled by StepSize, is the far corner, and only
            // x and z count. With from (0,0,0) and to (3,0,4): l = 5, the scale is 2.5, and fog
            // density becomes 0.16 times the base.
            Vector3 to = Vector3.Scale(grid.Size.GetTopRightPoint() - Vector3.one, GameManager.Instance.StepSize);
            to.y = from.y;
            Vector3 diff = to - from;
            float l = Mathf.Sqrt(diff.x * diff.x + diff.z * diff.z);
            transform.localScale = new Vector3(l, l, l) / 2.0f;

            // Fog
            RenderSettings.fogDensity = 0.8f / l * baseFogDensity;

            // Update player position

            Vector3 front = (to + from) / 2;
            front.y = transform.position.y;

            transform.position = front;
                Vector3 newPos = GameManager.Instance.PlayerController.transform.position;
                newPos.x = front.x;
                newPos.z = front.z;
                GameManager.Instance.PlayerController.transform.position = newPos;
        }
	}
}
