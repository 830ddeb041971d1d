/*
 * Tests of the building rules for overlapping beams, cables and walls, of the win or loss after
 * play, and of saving, loading and popups. Worlds are built with the command strings from JobTests
 * and Play. Save stores a world under a name, leaves it and loads it back.
 */
using Xunit;
using static Beams.Tests.JobTests;
using static Beams.Tests.Play;

namespace Beams.Tests;

// The building rules (contacts), the test's outcome (falls), loading and the popups, played from the start program.
public class RuleTests
{
    private const string Beam = "click ToolsPanel; click beam";

    /// <summary>
    /// Exits to the menu before loading, so what the shows print comes from the file; 1.5 seconds
    /// leaves time for the load.
    /// </summary>
    private static string Save(string name) => $"type nameFile {name}; click save; click exit; wait 0.1; click load; wait 1.5";

    [Fact]
    public void BeamAcrossAJointIsSplitThereAndABeamOnAnotherIsRemoved()
    {
        // Right widens X to 4. The beam from (0, 0, 0) to (4, 0, 0) crosses the joint at (2, 0, 0)
        // and is cut into beams centred at (1, 0, 0) and (3, 0, 0). The later beam from 0 to 2
        // duplicates the first half and is removed, leaving 4 joints.
        var output = Run(NewWorld + "; click right; " + Beam + "; aim 2 0 0; press; aim 2 0 2; press; press; aim 0 0 0; press; aim 4 0 0; press; press; wait 0.2; aim 0 0 0; press; aim 2 0 0; press; press; wait 0.2; show");
        Assert.Equal(new[] { new Vector(2, 0, 1), new Vector(3, 0, 0), new Vector(1, 0, 0) }, Positions(output, "Beam"));
        Assert.Equal(4, Lines(output, "Joint ").Length);

        // The older beam of a removed pair still splits at a new joint.
        var older = Run(NewWorld + "; click right; " + Beam + "; aim 0 0 0; press; aim 4 0 0; press; press; aim 0 0 0; press; aim 4 0 0; press; press; wait 0.2; aim 2 0 0; press; aim 2 0 2; press; press; wait 0.2; show");
        // Same result in the other order: the second identical beam is dropped, and the remaining
        // one is split when the crossing beam adds a joint at (2, 0, 0).
        Assert.Equal(new[] { new Vector(2, 0, 1), new Vector(3, 0, 0), new Vector(1, 0, 0) }, Positions(older, "Beam"));
    }

    [Fact]
    public void CableAcrossABeamAndTheOlderOfTwoWallsAreRemoved()
    {
        // A cable from (2, 0, 0) to (0, 0, 2) crosses the diagonal beam at (1, 0, 1); the cable
        // goes and the beam stays.
        var cable = Run(NewWorld + "; " + Beam + "; aim 0 0 0; press; aim 2 0 2; press; press; click ToolsPanel; click cable; aim 2 0 0; press; aim 0 0 2; press; press; wait 0.3; show");
        Assert.Empty(Lines(cable, "Cable"));
        Assert.Single(Lines(cable, "Beam "));

        // The cable from (0, 0, 0) to (4, 0, 2) passes (2, 0, 1), the middle of the later beam, so
        // the older cable is the one removed.
        var beam = Run(NewWorld + "; click right; click ToolsPanel; click cable; aim 0 0 0; press; aim 4 0 2; press; wait 0.2; " + Beam + "; aim 2 0 0; press; aim 2 0 2; press; press; wait 0.3; show");
        Assert.Empty(Lines(beam, "Cable"));
        Assert.Single(Lines(beam, "Beam "));

        // A second wall on the same square leaves only one wall and all 4 beams.
        var walls = Run(NewWorld + "; " + Square + "; " + WallTool + "; wait 0.1; click ToolsPanel; click wall; aim 2 0 2; press; aim 0 0 2; press; aim 0 0 0; press; wait 0.3; show");
        Assert.Single(Lines(walls, "Wall"));
        Assert.Equal(4, Lines(walls, "Beam ").Length);
    }

    [Fact]
    public void BeamAboveTheGroundDriftsInTheWindFallsAndLoses()
    {
        // A beam at height 2 has no ground contact: it falls below Y = -1, moves off its starting
        // centre (1, 2, 0) in X or Z, and the game is lost.
        var output = Run(NewWorld + "; " + Beam + "; aim 0 2 0; press; aim 2 2 0; press; press; click play; wait 3; show");
        Assert.Contains("Text TextPopUp: Pas de chance. Recommence", Lines(output, "Text TextPopUp"));
        Assert.Contains(Positions(output, "Beam"), b => b.Y < -1);
        Assert.Contains(Positions(output, "Beam"), b => b.X != 1 || b.Z != 0);
    }

    [Fact]
    public void SavedWorldLoadsLockedWithItsLimits()
    {
        // The world is saved locked with a beam limit of 1. After loading, the bomb leaves the
        // saved beam, new beams can still be added, and the count shows 2 of 1.
        var output = Run(NewWorld + "; " + Beam + "; aim 0 0 0; press; aim 2 0 0; press; press; click pause; type maxBeams 1; toggle editToggle; " + Save("w1")
            + "; show; click ToolsPanel; click bomb; aim 1 0 0; press; " + Beam + "; aim 0 0 0; press; aim 0 2 0; press; aim 2 2 0; press; press; click play; wait 11; show");
        var shows = output.Split("Camera");
        Assert.Equal(new Vector(1, 0, 0), Positions(shows[0], "Beam").Single());
        Assert.Contains(new Vector(1, 0, 0), Positions(shows[1], "Beam"));
        Assert.Contains("Text beamsText: Barres : 2/1", Lines(shows[2], "Text beamsText"));
        Assert.Contains("Text TextPopUp: Cela tient mais avec trop de matériaux", Lines(shows[2], "Text TextPopUp"));
    }

    [Fact]
    public void ImportingAMissingFileLogsTheErrorAndShowsTheATH()
    {
        // With no file name, import looks for ".json" in the save folder and logs the failure, yet
        // the game view still opens, since pause is found.
        var output = Run("click importButton; click pause");
        Assert.Matches(@"Save/\.json\s+Could not find", output);
        Assert.DoesNotContain("Pas de bouton pause", output);
    }

    [Fact]
    public void PopUpShowsAMissingBeamThenCloses()
    {
        // Two beams cannot carry a wall on three corners, so the popup names the missing beam and
        // is gone two seconds later.
        var output = Run(NewWorld + "; " + Beam + "; aim 0 0 0; press; aim 2 0 0; press; aim 2 0 2; press; press; " + WallTool + "; show; wait 2; show");
        var shows = output.Split("Camera");
        Assert.Empty(Lines(output, "Wall"));
        Assert.Contains("Text TextPopUp: Il manque une poutre", Lines(shows[1], "Text TextPopUp"));
        Assert.Empty(Lines(shows[2], "Text TextPopUp"));
    }

    [Fact]
    public void TriangleWallLoadsWhereItStood()
    {
        // The first wall line is printed before saving and the second after loading, and their
        // corner vectors must match within 0.05.
        var output = Run(NewWorld + "; " + Beam + "; aim 0 0 0; press; aim 2 0 0; press; aim 0 2 0; press; aim 0 0 0; press; press; click ToolsPanel; click wallTriangle; aim 0 0 0; press; aim 2 0 0; press; aim 0 2 0; press; wait 0.1; show; click pause; " + Save("t1") + "; show");
        var walls = Lines(output, "Wall");
        Assert.Equal(2, walls.Length);
        Assert.True(Vec(walls[0], 1).Distance(Vec(walls[1], 1)) < 0.05f && Vec(walls[0], 2).Distance(Vec(walls[1], 2)) < 0.05f);
    }
}
