/*
 * xUnit tests that play Scene1 as the example builds it, sending the console host's text commands
 * through Program.Command and then reading the scripts' fields or the printed screen. xUnit makes
 * a new instance for every test, so the constructor reloads Scene1, which empties the engine's
 * scene, and runs one frame before any turn. The engine, Time and the scene are static and shared,
 * which is why parallel runs are switched off for the assembly. Tests of a player's painting or of
 * growth first move the other players far off with Alone, and the painting ones also set Base
 * Growth Chance to 0 so green growth cannot repaint the cells they check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays Scene1 as the example builds it.
public class Scene1Tests
{
    private readonly BoardController board;

    public Scene1Tests()
    {
        Time.timeScale = 0; // the first frame only starts the scene, so that a test can place the players
        Scene1.Load();
        Engine.Frame();
        Time.timeScale = 1;
        // This board belongs to the scene loaded here; after a Reset it compares equal to null, as
        // ResetLoadsScene1Anew checks.
        board = GameObject.Find("Game Board").GetComponent<BoardController>();
    }

    private static string Run(params string[] commands) => string.Concat(commands.Select(Program.Command));

    /// <summary>
    /// Picks the earliest match in playerArray: with two red players, Player(Color.red) gives the
    /// first, and a missing colour throws.
    /// </summary>
    private PlayerMethods Player(Color color) => board.playerArray.Select(obj => obj.GetComponent<PlayerMethods>()).First(player => player.playerColor == color);

    // Takes every other player off the board, far from the board and from each other.
    private void Alone(params PlayerMethods[] kept)
    {
        float far = 0;
        foreach (GameObject obj in board.playerArray.Where(obj => !kept.Contains(obj.GetComponent<PlayerMethods>())))
        {
            // Each removed player lies 100 further out on both axes, at (-100, -100), then (-200,
            // -200), so about 141 apart and far beyond any collider radius or the board.
            far -= 100;
            obj.transform.position = new Vector3(far, far, 0);
        }
    }

    private InnerTracker Cell(int x, int y) => board.Tracker(x, y).GetComponent<InnerTracker>();

    private static GameObject[] Near(Vector3 centre, float radius) => GameObject.FindGameObjectsWithTag("Tracker").Where(obj => (obj.transform.position - centre).sqrMagnitude <= radius * radius).ToArray();

    private static List<Vector3> Cells(Color color) => GameObject.FindGameObjectsWithTag("Tracker").Where(obj => obj.GetComponent<InnerTracker>().trackerColor == color).Select(obj => obj.transform.position).ToList();

    [Fact]
    public void GameStarts()
    {
        string[] lines = Run("run 1", "show").Split('\n');
        Assert.Contains("Game Turn: 1", lines);
        Assert.Equal(32, lines.Count(line => line.Length == 32 && line.All("RYBG".Contains)));
        Assert.Equal(5, board.playerArray.Length);
        Assert.Equal(2, board.playerArray.Count(obj => obj.GetComponent<PlayerMethods>().playerColor == Color.red));
        Assert.Equal(new Vector3(7, 9, 0), board.Tracker(7, 9).position);
    }

    [Fact]
    public void PlayersStepTowardTheirTargetsAndPaintTheirTrails()
    {
        PlayerMethods green = Player(Color.green);
        Alone(green);
        Run("set Base Growth Chance 0", "set Green Speed 0.5", "run 1");
        Transform target = green.target;
        Vector3 start = green.transform.position;
        Run("run 1");
        // One turn moves green at most 0.5, its speed, along the line to its target.
        Assert.Equal(Vector3.MoveTowards(start, target.position, 0.5f), green.transform.position);
        for (int turn = 0; turn < 100 && green.transform.position != target.position; turn++)
        {
            Run("run 1");
        }
        Assert.Equal(Color.green, target.GetComponent<InnerTracker>().trackerColor);
        string[] lines = Run("run 1", "show").TrimEnd().Split('\n');
        // Show prints the top row first, so row y is line count - 1 - y: y = 0 is the last line.
        Assert.Equal('G', lines[lines.Length - 1 - (int)target.position.y][(int)target.position.x]);
        // Arrived, it chose a cell in its range that is not green.
        Assert.NotEqual(Color.green, green.target.GetComponent<InnerTracker>().trackerColor);
        // Its range follows it.
        Run("run 10");
        // 3.1 is the range's 3 plus the player's 0.1, the distance within which the engine counts
        // them as touching.
        Assert.Equal(Near(green.transform.position, 3.1f).Length, green.TrackersInRange.Count);
    }

    [Fact]
    public void RedCellsStayRedForTrailImmunityTurnsAndIndecisivenessPicksNewTargets()
    {
        PlayerMethods red = Player(Color.red);
        Alone(red);
        red.transform.position = new Vector3(10, 10, 0);
        Run("set Base Growth Chance 0", "set Red Speed 0", "set Red Indecisiveness 0", "set Trail Immunity 3", "run 1");
        InnerTracker cell = Cell(10, 10);
        cell.ChangePatchColor(Color.blue);
        Assert.Equal(Color.red, cell.trackerColor);
        Run("run 2");
        // With Trail Immunity 3, the cell is still immune after three turns and free after the
        // fourth.
        Assert.False(cell.canChange);
        Run("run 1");
        Assert.True(cell.canChange);
        Assert.DoesNotContain(cell.gameObject, red.ImmuneTrackers);

        InnerTracker redCell = Cell(20, 20);
        redCell.ChangePatchColor(Color.red);
        red.target = redCell.transform;
        Run("run 1");
        // With Indecisiveness 0 a red target is kept; at 1, red picks a target that is not red.
        Assert.Equal(redCell.transform, red.target);
        Run("set Red Indecisiveness 1", "run 1");
        Assert.NotEqual(Color.red, red.target.GetComponent<InnerTracker>().trackerColor);
    }

    [Fact]
    public void YellowSpawnsRunesHeadsForThemAndExplodesThem()
    {
        PlayerMethods yellow = Player(Color.yellow);
        Alone(yellow);
        // Rune Spawn Rate 2 over two turns gives exactly one rune, as Single requires; 1000 then
        // holds off further runes.
        Run("set Base Growth Chance 0", "set Rune Spawn Rate 2", "run 2", "set Rune Spawn Rate 1000");
        GameObject rune = GameObject.FindGameObjectsWithTag("Rune").Single();
        Assert.Equal(rune.transform, yellow.target);
        Vector3 centre = rune.transform.position;
        // Two units off at speed 0.3, yellow gets under 0.6 from the rune (its 0.5 plus the
        // player's 0.1) in about five turns, well inside the 20 allowed.
        yellow.transform.position = centre + new Vector3(2, 0, 0);
        for (int turn = 0; turn < 20 && rune != null; turn++)
        {
            Run("run 1");
        }
        Assert.True(rune == null && yellow.target == null);
        Assert.All(Near(centre, 2), obj => Assert.Equal(Color.yellow, obj.GetComponent<InnerTracker>().trackerColor));
        Run("run 1");
        Assert.True(yellow.target.CompareTag("Tracker"));
    }

    [Fact]
    public void BlueBitesAPlayerThatThenPaintsBlueForBiteDuration()
    {
        PlayerMethods blue = Player(Color.blue);
        PlayerMethods green = Player(Color.green);
        Alone(blue, green);
        green.transform.position = blue.transform.position + new Vector3(0.5f, 0, 0);
        // Green sits 0.5 from blue, inside the bite radius of 1 given in Scene1.
        Run("set Base Growth Chance 0", "set Bite Duration 3", "set Victim Speed 5", "run 1");
        Assert.Equal(green.transform, blue.target);
        Assert.Equal("PlayerVictim", green.tag);
        Assert.Equal(5, green.speed);
        Assert.Equal(Color.blue, green.target.GetComponent<InnerTracker>().trackerColor);
        // With Bite Duration 3, green stays a victim through the second turn and is a Player again
        // after the third.
        Run("run 1");
        Assert.Equal("PlayerVictim", green.tag);
        Run("run 1");
        Assert.Equal("Player", green.tag);
        Assert.Equal(Color.green, green.targetColor);
    }

    [Fact]
    public void GreenCellsGrowIntoTheCellsAroundThem()
    {
        Alone();
        List<Vector3> before = Cells(Color.green);
        Run("set Diminishing Returns 0", "set Base Growth Chance 1", "run 1");
        List<Vector3> after = Cells(Color.green);
        Assert.True(after.Count > before.Count);
        // A squared distance of at most 2 covers the eight neighbours of an old green cell,
        // diagonals included (1 + 1).
        Assert.All(after.Except(before), cell => Assert.Contains(before, old => (old - cell).sqrMagnitude <= 2));
        Run("set Diminishing Returns 10", "run 1");
        Assert.Equal(after.Count, Cells(Color.green).Count);
    }

    [Fact]
    public void PanelShowsCountsRollingAveragesAndSliderLabels()
    {
        board.rollingAverageLength = 2;
        Alone();
        Run("set Diminishing Returns 0", "set Base Growth Chance 1");
        List<int> greens = new List<int>();
        string screen = "";
        for (int turn = 0; turn < 3; turn++)
        {
            greens.Add(Cells(Color.green).Count);
            screen = Run("run 1", "show");
            // The board has 1024 cells, 32 by 32, so count / 10.24 is a percentage: 512 green
            // cells show 50%. The count read before a run is the one shown after it.
            Assert.Contains("Green Patches: " + greens[turn] + " (" + Math.Round(greens[turn] / 10.24f) + "%)", screen);
        }
        // With rollingAverageLength 2, the average covers the counts shown on turns 2 and 3.
        Assert.Contains("Green Average: " + Math.Round((greens[1] + greens[2]) / 2f) + " (", screen);
        Assert.Contains("(Rolling averages are calculated over the last 2 turns.)", screen);
        Assert.Contains("Game Turn: 3", screen);
        Assert.Contains("Red Speed: 0.3", screen);
        Assert.Contains("Base Growth Chance: 100%", screen);
    }

    [Fact]
    public void PauseStopsTheTurnsUntilResumed()
    {
        Text label = GameObject.Find("Pause").GetComponentInChildren<Text>();
        Run("run 2", "click Pause");
        Vector3 place = board.playerArray[0].transform.position;
        string screen = Run("set Red Speed 0.5", "run 5", "show");
        Assert.Contains("Game Turn: 2", screen);
        Assert.Contains("Red Speed: 0.5", screen);
        Assert.Equal("Resume", label.text);
        Assert.Equal(place, board.playerArray[0].transform.position);
        Run("click Pause", "run 1");
        Assert.Equal(3, board.gameTurn);
        Assert.Equal("Pause", label.text);
    }

    [Fact]
    public void ResetLoadsScene1Anew()
    {
        Run("run 3", "click Reset", "run 1");
        BoardController fresh = GameObject.Find("Game Board").GetComponent<BoardController>();
        // The old board and players still exist as C# objects but compare equal to null once
        // destroyed.
        Assert.True(board == null && board.playerArray.All(obj => obj == null));
        Assert.Equal(1, fresh.gameTurn);
        Assert.True(fresh.playerArray.Length == 5 && fresh.playerArray.All(obj => obj != null));
        Assert.Equal(1024, GameObject.FindGameObjectsWithTag("Tracker").Length);
    }

    [Fact]
    public void GameSpeedSetsTheTurnsAFrame()
    {
        Run("set Game Speed -5", "run 100");
        // The first range puts Game Speed -5 near 0.27 turns a frame; the second, after taking
        // away 27 from inside that range, puts 5 near 3.65.
        Assert.InRange(board.gameTurn, 26, 29);
        Run("set Game Speed 5", "run 100");
        Assert.InRange(board.gameTurn - 27, 355, 375);
    }

    [Fact]
    public void MistypedCommandsAndNamesAreReported()
    {
        Assert.Throws<ArgumentException>(() => Program.Command("jump"));
        // "click Play" fails in Find, not in the switch; "set Red Pace 1" cuts to "Red Pace"
        // before Find fails.
        Assert.Throws<ArgumentException>(() => Program.Command("click Play"));
        Assert.Throws<ArgumentException>(() => Program.Command("set Red Pace 1"));
    }
}
