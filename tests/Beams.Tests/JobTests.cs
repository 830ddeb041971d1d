/*
 * End-to-end tests that drive the game through Play.Run as command strings and check the text it
 * prints on each show. Each test checks its results through the helpers: Lines keeps the printed
 * lines with a given prefix, Vec reads the nth "(x, y, z)" on a line, and Positions takes the
 * first one from each line with a tag. Splitting the output on "Camera" divides it into chunks, so
 * a test can read the state at each show separately. Square and WallTool are reused by RuleTests
 * through a static import.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;
using static Beams.Tests.Play;

namespace Beams.Tests;

// The game's jobs, played from the start program as a player would.
public class JobTests
{
    /// <summary>
    /// Draws four beams around a 2 by 2 square on the ground; the press back on (0, 0, 0) closes
    /// the loop, and the second press on that same point ends the chain.
    /// </summary>
    internal const string Square = "click ToolsPanel; click beam; aim 0 0 0; press; aim 2 0 0; press; aim 2 0 2; press; aim 0 0 2; press; aim 0 0 0; press; press; wait 0.1";

    // The wall tool on three corners of that square.
    internal const string WallTool = "click ToolsPanel; click wall; aim 0 0 0; press; aim 2 0 0; press; aim 2 0 2; press";

    internal static Vector Vec(string line, int index)
    {
        // The pattern takes an optional minus, then digits and dots, for each of the three
        // numbers, and index picks which triple on the line to read, so index 1 is the second
        // vector printed.
        var part = Regex.Matches(line, @"\((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)")[index].Groups;
        // The invariant culture makes the dot the decimal separator whatever the machine's locale,
        // so "1.67" never parses as 167.
        return new Vector(float.Parse(part[1].Value, CultureInfo.InvariantCulture), float.Parse(part[2].Value, CultureInfo.InvariantCulture), float.Parse(part[3].Value, CultureInfo.InvariantCulture));
    }

    public record Vector(float X, float Y, float Z)
    {
        /// <summary>
        /// Plain Euclidean distance, used where printed positions are compared within a tolerance
        /// rather than exactly.
        /// </summary>
        public float Distance(Vector o) => MathF.Sqrt((X - o.X) * (X - o.X) + (Y - o.Y) * (Y - o.Y) + (Z - o.Z) * (Z - o.Z));
    }

    /// <summary>
    /// The trailing space keeps a tag from matching longer names that start with it.
    /// </summary>
    internal static Vector[] Positions(string output, string tag) => Lines(output, tag + " ").Select(l => Vec(l, 0)).ToArray();

    [Fact]
    public void StartShowsTheMenuAndNoWorld()
    {
        // Before a world exists the play button is missing and clicking it prints the no-button
        // message, while exit still answers.
        var output = Run("show; click play; click exit");
        Assert.Empty(Lines(output, "Marker"));
        Assert.Contains("Pas de bouton play", output);
        Assert.Contains("exit", Lines(output, "exit"));
    }

    [Fact]
    public void NewWorldTakesItsStepsAndCentresTheCamera()
    {
        // An unparseable x leaves its step at 2, y typed as 0.2 gives marker heights 0 and 0.5,
        // and z+ makes the z step 3, so the checks below find X in {0, 2} and Z in {0, 3}.
        var output = Run("type x abc; type y 0.2; click z+; " + NewWorld + "; show");
        var markers = Positions(output, "Marker");
        Assert.Equal(8, markers.Length);
        // Each marker must equal itself with Y forced to 0 or to 0.5, so every height is one of
        // those two.
        Assert.All(markers, m => Assert.Contains(m, new[] { new Vector(m.X, 0, m.Z), new Vector(m.X, 0.5f, m.Z) }));
        Assert.Equal(new[] { 0f, 2f }, markers.Select(m => m.X).Distinct().Order());
        Assert.Equal(new[] { 0f, 3f }, markers.Select(m => m.Z).Distinct().Order());
        var camera = Lines(output, "Camera")[0];
        // With X spanning 0 to 2 and Z spanning 0 to 3, the centre is (1, 0, 1.5).
        var (position, forward, centre) = (Vec(camera, 0), Vec(camera, 1), new Vector(1, 0, 1.5f));
        // Projects the centre onto the camera's view ray: along is the dot product of (centre
        // minus position) with forward, and the point reached is the nearest one on the ray, which
        // must lie within 0.05 of the centre.
        var along = (centre.X - position.X) * forward.X + (centre.Y - position.Y) * forward.Y + (centre.Z - position.Z) * forward.Z;
        Assert.True(new Vector(position.X + along * forward.X, position.Y + along * forward.Y, position.Z + along * forward.Z).Distance(centre) < 0.05f);

        // Reset brings the steps back to 2 after x 5 and y-, so X and Y values together give only
        // 0 and 2.
        var reset = Positions(Run("type x 5; click y-; click reset; " + NewWorld + "; show"), "Marker");
        Assert.Equal(new[] { 0f, 2f }, reset.Select(m => m.X).Concat(reset.Select(m => m.Y)).Distinct().Order());
    }

    [Fact]
    public void ArrowsGrowTheGridAndThePlatformFollows()
    {
        var output = Run(NewWorld + "; show; click left; click up; wait 0.1; show");
        var markers = Positions(output.Split("Camera")[1], "Marker");
        // Left adds a column at X = -2 and up adds a layer at Y = 4: 3 X values by 3 heights by 2
        // Z values give 18 markers.
        Assert.Equal(18, markers.Length);
        Assert.Contains(new Vector(-2, 4, 2), markers);
        var cameras = Lines(output, "Camera").Select(l => Vec(l, 0)).ToArray();
        // The camera follows the grid centre, which moves from X = 1 to X = 0, so only X shifts,
        // by 1; rounding to two decimals absorbs float drift.
        Assert.Equal(cameras[0] with { X = cameras[0].X - 1 }, cameras[1] with { X = MathF.Round(cameras[1].X, 2) });
    }

    [Fact]
    public void BeamsGoFromPointToPointUntilTheSamePointIsClickedAgain()
    {
        // The aim at (5, 5, 5) is outside the grid, so the chain starts at (0, 0, 0). The second
        // press on (2, 2, 0) ends it, and the last press only adds a joint.
        var output = Run(NewWorld + "; click ToolsPanel; click beam; aim 5 5 5; press; aim 0 0 0; press; aim 2 0 0; press; aim 2 2 0; press; press; aim 0 2 0; press; show");
        Assert.Equal(2, Lines(output, "Beam ").Length);
        // Fields 2 to 4 of a joint line are the three pieces of its coordinates; only the joints
        // of the ended chain are frozen.
        Assert.Equal(new[] { "(0.00, 0.00, 0.00) frozen", "(2.00, 0.00, 0.00) frozen", "(2.00, 2.00, 0.00)" },
            Lines(output, "Joint ").Select(l => l.Split(' ')[2] + " " + l.Split(' ')[3] + " " + l.Split(' ')[4] + (l.EndsWith("frozen") ? " frozen" : "")));
    }

    [Fact]
    public void CablesGoFromPointToPoint()
    {
        var output = Run(NewWorld + "; click ToolsPanel; click cable; aim 0 0 0; press; aim 0 2 0; press; wait 0.2; show");
        // The cable lies between (0, 0, 0) and (0, 2, 0), so its printed position is the midpoint
        // (0, 1, 0).
        Assert.Equal(new Vector(0, 1, 0), Positions(output, "Cable").Single());
        Assert.Equal(2, Lines(output, "Joint ").Length);
    }

    [Fact]
    public void QuadWallFindsItsFourthCorner()
    {
        var output = Run(NewWorld + "; " + Square + "; " + WallTool + "; wait 0.1; show");
        // Three corners clicked on the square are enough: the wall sits at the square's centre,
        // (1, 0, 1).
        Assert.Equal(new Vector(1, 0, 1), Positions(output, "Wall").Single());
    }

    [Fact]
    public void TriangleWallStandsInsideItsThreeBeams()
    {
        var output = Run(NewWorld + "; click ToolsPanel; click beam; aim 0 0 0; press; aim 2 0 0; press; aim 0 2 0; press; aim 0 0 0; press; press; click ToolsPanel; click wallTriangle; aim 0 0 0; press; aim 2 0 0; press; aim 0 2 0; press; wait 0.1; show");
        var wall = Lines(output, "Wall").Single();
        // The second and third vectors of the wall line are compared with Z dropped, to two
        // decimals.
        Assert.Equal(new Vector(0.17f, 0.17f, 0), Vec(wall, 1) with { Z = 0 });
        Assert.Equal(new Vector(1.67f, 1.67f, 0), Vec(wall, 2) with { Z = 0 });
    }

    [Fact]
    public void BombDeletesAPartAndTheWallThatLosesItsBeam()
    {
        // The bomb at (1, 0, 0) hits the beam from (0, 0, 0) to (2, 0, 0), leaving three beams,
        // and the wall over that edge goes with it.
        var output = Run(NewWorld + "; " + Square + "; " + WallTool + "; wait 0.1; click ToolsPanel; click bomb; aim 1 0 0; press; wait 0.1; show");
        Assert.Equal(3, Lines(output, "Beam ").Length);
        Assert.Empty(Lines(output, "Wall"));
        Assert.Contains("Text TextPopUp: Il manque une poutre", Lines(output, "Text TextPopUp"));
    }

    [Fact]
    public void UndoGivesBackTheWorldBeforeTheLastChange()
    {
        var output = Run(NewWorld + "; click ToolsPanel; click beam; aim 0 0 0; press; aim 2 0 0; press; aim 2 2 0; press; press; click ctrl_z; wait 0.2; show");
        // Undo removes the second beam only, so the beam from (0, 0, 0) to (2, 0, 0) remains,
        // centred at (1, 0, 0), and the grid keeps its 8 markers.
        Assert.Equal(new Vector(1, 0, 0), Positions(output, "Beam").Single());
        Assert.Equal(8, Lines(output, "Marker").Length);
    }

    [Fact]
    public void GroundedStructureWinsItsTest()
    {
        // A vertical beam standing on the ground at the origin; eleven seconds cover the whole
        // test before the first show.
        var output = Run(NewWorld + "; click ToolsPanel; click beam; aim 0 0 0; press; aim 0 2 0; press; press; click play; wait 11; show; click revert; wait 0.1; show");
        var shows = output.Split("Camera");
        Assert.Contains("Text beamsText: Barres : 1", Lines(shows[1], "Text beamsText"));
        Assert.Contains("Text TextPopUp: C'est réussi", Lines(shows[1], "Text TextPopUp"));
        Assert.Equal(new Vector(0, 1, 0), Positions(shows[1], "Beam").Single());

        // Still far from the origin, over the limit typed in the pause panel.
        var far = Run("type x 10; " + NewWorld + "; click ToolsPanel; click beam; aim 10 0 0; press; aim 10 2 0; press; aim 10 2 2; press; press; click pause; type maxBeams 1; click pause; click play; wait 11; show");
        Assert.Contains("Text TextPopUp: Cela tient mais avec trop de matériaux", Lines(far, "Text TextPopUp"));
    }

    [Fact]
    public void SlowMotionReplaysTheTestSlower()
    {
        // After the first test ends, slow motion replays it: 11 seconds in there is still no
        // outcome popup, and 25 seconds later there is.
        var output = Run(NewWorld + "; click ToolsPanel; click beam; aim 0 0 0; press; aim 0 2 0; press; press; click play; wait 11; click slowMo; wait 11; show; wait 25; show");
        var replays = output.Split("Camera");
        Assert.Empty(Lines(replays[1], "Text TextPopUp"));
        Assert.Contains("Text TextPopUp: C'est réussi", Lines(replays[2], "Text TextPopUp"));
    }

    [Fact]
    public void SaveWritesTheWorldWithItsLimits()
    {
        var folder = Directory.CreateTempSubdirectory("beams").FullName;
        // The folder is passed in so the saved file can be read afterwards; the toggle turns
        // editable from its default to false.
        Run(NewWorld + "; click ToolsPanel; click beam; aim 0 0 0; press; aim 2 0 0; press; press; click pause; type nameFile w1; type maxBeams 3; type maxWalls 2; type maxCables 1; toggle editToggle; click save", folder);
        var json = File.ReadAllText(Path.Combine(folder, "Beams_Data", "Save", "w1.json"));
        Assert.Contains("\"isBeam\":true", json);
        Assert.Contains("\"maxBeams\":3,\"maxWalls\":2,\"maxCables\":1,\"editable\":false", json);
    }

    [Fact]
    public void CameraOrbitsPansZoomsAndRecentres()
    {
        // Five shows: after a mouse drag, a pan, a scroll and the recentre button.
        var cameras = Lines(Run(NewWorld + "; show; drag 100 0; wait 0.1; show; pan 0 -50; wait 0.1; show; scroll 0.1; wait 0.1; show; click recenterButton; wait 0.1; show"), "Camera");
        Assert.NotEqual(Vec(cameras[0], 1), Vec(cameras[1], 1));
        Assert.True(Vec(cameras[2], 0).Y > Vec(cameras[1], 0).Y);
        Assert.True(Vec(cameras[3], 0).Distance(Vec(cameras[2], 0)) > 1);
        // Recentring returns exactly to the view after the drag, so the pan and zoom are undone
        // but the orbit is kept.
        Assert.Equal(cameras[1], cameras[4]);

        // The same checks with the game started with the touch argument, where a pinch must move
        // the camera by more than 1.
        var touch = Lines(Run(NewWorld + "; show; drag 100 0; wait 0.1; show; pinch -100 0 0; wait 0.1; show", null, "--touch"), "Camera");
        Assert.NotEqual(Vec(touch[0], 1), Vec(touch[1], 1));
        Assert.True(Vec(touch[2], 0).Distance(Vec(touch[1], 0)) > 1);
    }

    [Fact]
    public void ProModeSwitchesTheEnvironment()
    {
        var texts = Lines(Run("click pro; show; click pro; show"), "Text textEnvironnement");
        Assert.Equal(new[] { "Text textEnvironnement: Mode Beams", "Text textEnvironnement: Mode Pro" }, texts);
    }

    [Fact]
    public void LinksOpenTheirPagesAndQuitEnds()
    {
        // After quit the show prints no text lines at all.
        var output = Run("click dosButton; click pedagoSite; click quit; show");
        Assert.Equal(new[] { "OpenURL: https://studio.example/", "OpenURL: https://www.notionsstructures.be/les-notions/contreventement/comprendre/" }, Lines(output, "OpenURL"));
        Assert.Empty(Lines(output, "Text"));
    }

    [Fact]
    public void ExitLeavesTheWorld()
    {
        var output = Run(NewWorld + "; click ToolsPanel; click beam; aim 0 0 0; press; aim 2 0 0; press; press; click exit; wait 0.1; show");
        Assert.Empty(Lines(output, "Marker"));
        Assert.Empty(Lines(output, "Beam"));
        Assert.Empty(Lines(output, "Joint"));
    }
}
