using UnityEngine;
using UnityEngine.UI;

public class WorldConstraints : MonoBehaviour
{
    public Text beamsText;   //UI Elements

    public Text wallsText;

    public Text cablesText;

    public Toggle editable;

    /// <summary>
    /// -1 counts as no limit in the constraint checks, since any value of zero or less disables
    /// them.
    /// </summary>
    int maxBeams = -1;   //inial values before the input fields are assigned

    int maxWalls = -1;

    int maxCables = -1;

    public int MaxBeams
    {
        get
        {
            int maxBeams;
            // Text in the input field wins over the stored value; empty or non-numeric text falls
            // back to the value given through the setter, or -1 if none was set.
            if(int.TryParse(beamsText.text, out maxBeams))      //Tries to take the input of the user, if not setups the value set by the function
            {
                return maxBeams;
            }

            else
            {
                return this.maxBeams;
            }
        }

        set
        {
            this.maxBeams = value;      //Setups the value 
        }
    }

    public int MaxWalls
    {
        get
        {
            int maxWalls;
            if (int.TryParse(wallsText.text, out maxWalls))     //Tries to take the input of the user, if not setups the value set by the function
            {
                return maxWalls;
            }

            else
            {
                return this.maxWalls;
            }
        }

        set
        {
            this.maxWalls = value;      //Setups the value 
        }
    }

    public int MaxCables
    {
        get
        {
            int maxCables;
            if (int.TryParse(cablesText.text, out maxCables))       //Tries to take the input of the user, if not setups the value set by the function
            {
                return maxCables;
            }

            else
            {
                return this.maxCables;
            }
        }

        set
        {
            this.maxCables = value;     //Setups the value 
        }
    }

    public bool Editable    //Checks if the option is selected
    {
        get
        {
            return editable.isOn;
        }
    }

    public int[] BeamConstraint(GameObject terrain)        //Method to check wether the terrain has the maximun elements or not
    {
        int actualBeamsOnTerrain = terrain.GetComponentsInChildren<Beam>().Length;                   //Total elements on the terrain
        // A limit of zero or less means no limit. Beams loaded from the file add to the allowance:
        // with a limit of 5 and 10 loaded, 15 beams pass and 16 fail.
        bool respectsConstraint = MaxBeams <= 0 || MaxBeams + UIManager.actualBeam >= actualBeamsOnTerrain;       //Checks if the screen terrain is constraint or not, if it is a -1 input the respects is always true

        // Layout is count, limit, then 1 if respected or 0 if not; Respects reads index 2.
        return new int[] { actualBeamsOnTerrain, MaxBeams, (respectsConstraint) ? 1 : 0 };      //returns the information in an integer array
    }

    public int[] WallConstraint(GameObject terrain)        //Method to check wether the terrain has the maximun elements or not
    {
        int actualWallsOnTerrain = terrain.GetComponentsInChildren<Wall>().Length;                   //Total elements on the terrain
        bool respectsConstraint = MaxWalls <= 0 || MaxWalls + UIManager.actualWall >= actualWallsOnTerrain;       //Checks if the screen terrain is constraint or not, if it is a -1 input the respects is always true

        return new int[] { actualWallsOnTerrain, MaxWalls, (respectsConstraint) ? 1 : 0 };     //returns the information in an integer array
    }

    public int[] CableConstraint(GameObject terrain)        //Method to check wether the terrain has the maximun elements or not
    {
        int actualCablesOnTerrain = terrain.GetComponentsInChildren<Cable>().Length;                 //Total elements on the terrain
        bool respectsConstraint = MaxCables <= 0 || MaxCables + UIManager.actualCable >= actualCablesOnTerrain;     //Checks if the screen terrain is constraint or not, if it is a -1 input the respects is always true

        return new int[] { actualCablesOnTerrain, MaxCables, (respectsConstraint) ? 1 : 0 };       //returns the information in an integer array
    }

    public bool Respects(GameObject terrain)        //checks if the beams, walls and cables are less or equal than the maximun
    {
        // All three limits must hold, and the limits are read again from the text fields on each
        // call.
        return BeamConstraint(terrain)[2] == 1 && WallConstraint(terrain)[2] == 1 && CableConstraint(terrain)[2] == 1;
    }
}
