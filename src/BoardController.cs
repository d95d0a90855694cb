/*
 * Runs a colour-territory simulation on a boardSize by boardSize grid. Start spawns the players,
 * fills colorArray with random player colours and places one tracker per cell; after that, each
 * unpaused FixedUpdate is one turn. A turn copies colorArray into the texture, lets every player
 * in playerArray act through TakeTurn, and records how many cells hold each colour. Trackers and
 * players write into colorArray by [x][y], and this class reads it back. UI labels are refreshed
 * on every fixed step, paused or not, from colorArray1D and the rolling history lists.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BoardController : MonoBehaviour
{
    /// <summary>
    /// Side length in cells. Start scales the board by it, and InitializeBoard sizes the texture,
    /// colorArray and the tracker grid from it.
    /// </summary>
    public int boardSize = 32;
    public Texture2D texture;
    public GameObject tracker;
    public int gameTurn;
    /// <summary>
    /// Indexed [x][y] with the same integer x and y as a tracker's position, so colorArray[3][5] is
    /// the cell whose tracker sits at (3, 5).
    /// </summary>
    public Color[][] colorArray;
    /// <summary>
    /// Flattened copy of colorArray made at the start of each turn. Patch counts read this copy, so
    /// they show the board as it was before the players moved that turn.
    /// </summary>
    public Color[] colorArray1D;

    public GameObject Player;
    public GameObject Rune;
    public GameObject[] playerArray;

    public Button pauseButton;
    public Button resetButton;
    public bool paused;

    public Slider gameSpeed;
    public Text gameTurnText;

    private Text redPatches;
    private Text bluePatches;
    private Text yellowPatches;
    private Text greenPatches;
    /// <summary>
    /// Number of turns kept per colour. CalculateAverages trims each list below this before adding,
    /// so a list never holds more than this many entries.
    /// </summary>
    public int rollingAverageLength;
    private float[] rollingAverages;
    private Text redAverage;
    private Text blueAverage;
    private Text yellowAverage;
    private Text greenAverage;
    private Text explainAverage;
    private List<int> redData;
    private List<int> blueData;
    private List<int> yellowData;
    private List<int> greenData;

    /// <summary>
    /// Next id handed out by InstantiatePlayer, starting at 0 and rising by one per player.
    /// </summary>
    private int assignID;

    // Start is called before the first frame update
    void Start()
    {
        Button btn = pauseButton.GetComponent<Button>();
        btn.onClick.AddListener(FlipPause);

        Button btn1 = resetButton.GetComponent<Button>();
        btn1.onClick.AddListener(ResetGame);

        transform.localScale = new Vector3(boardSize, boardSize, 1);
        // Red is spawned twice, so two red players act each turn. The colour list below drops
        // duplicates, so red still gets only an equal share of the starting cells.
        InstantiatePlayer(Color.red);
        InstantiatePlayer(Color.red);
        InstantiatePlayer(Color.yellow);
        InstantiatePlayer(Color.blue);
        InstantiatePlayer(Color.green);

        // Found once here. Later tag changes, such as a bitten player becoming "PlayerVictim", do
        // not remove anyone from this array, so victims keep taking turns.
        playerArray = GameObject.FindGameObjectsWithTag("Player");

        // Distinct colours of the spawned players; with the five spawns above there are four, each
        // equally likely per cell in InitializeBoard.
        List<Color> colors = new List<Color>();
        foreach (GameObject player in playerArray)
        {
            Color playerColor = player.GetComponent<PlayerMethods>().playerColor;
            if (!colors.Contains(playerColor))
            {
                colors.Add(playerColor);
            }
        }

        redData = new List<int>();
        blueData = new List<int>();
        yellowData = new List<int>();
        greenData = new List<int>();
        redPatches = GameObject.Find("Red Patches").GetComponent<Text>();
        bluePatches = GameObject.Find("Blue Patches").GetComponent<Text>();
        yellowPatches = GameObject.Find("Yellow Patches").GetComponent<Text>();
        greenPatches = GameObject.Find("Green Patches").GetComponent<Text>();
        redAverage = GameObject.Find("Red Average").GetComponent<Text>();
        blueAverage = GameObject.Find("Blue Average").GetComponent<Text>();
        yellowAverage = GameObject.Find("Yellow Average").GetComponent<Text>();
        greenAverage = GameObject.Find("Green Average").GetComponent<Text>();
        explainAverage = GameObject.Find("Explain Average").GetComponent<Text>();


        // Must run after the colours are collected. It fills colorArray before creating the
        // trackers, which read colorArray in their own Start.
        InitializeBoard(colors);
    }

    void FixedUpdate()
    {
        if (!paused)
        {
            // Runs once per turn.
            gameTurn += 1;

            // The texture is rebuilt from colorArray at the start of every turn, so changes made
            // during a turn appear on the next one.
            colorArray1D = JaggedToArray(colorArray);
            texture.SetPixels(colorArray1D);
            texture.Apply();

            if (gameTurn == 1)
            {
                // On the first turn, enable the Sphere Collider on players.
                foreach (GameObject playerObj in playerArray)
                {
                    SphereCollider collider = playerObj.GetComponent<SphereCollider>();
                    collider.enabled = true;
                }
            }

            // Simulation speed grows exponentially with the slider: a value of 0 gives scale 1, 2
            // gives 1.69, and -2 gives about 0.59. FixedUpdate then runs more or less often per
            // real second.
            Time.timeScale = Mathf.Pow(1.3f, gameSpeed.value);

            // Players act in array order, so an earlier player's moves and repaints are already in
            // colorArray when a later one chooses its target.
            foreach (GameObject playerObj in playerArray)
            {
                PlayerMethods player = playerObj.GetComponent<PlayerMethods>();
                player.TakeTurn();
            }

            // Runs after the players act, but it counts colorArray1D, which was copied before they
            // acted.
            CalculateAverages();
        }
        // Labels are refreshed even while paused, so slider changes show immediately.
        UpdateTexts();
    }

    private void CalculateAverages()
    {
        // Removing the oldest entries first keeps each list a sliding window: with
        // rollingAverageLength 50, the 51st turn drops turn 1 before adding its own count.
        while (redData.Count >= rollingAverageLength)
        {
            redData.Remove(redData[0]);
        }
        while (blueData.Count >= rollingAverageLength)
        {
            blueData.Remove(blueData[0]);
        }
        while (yellowData.Count >= rollingAverageLength)
        {
            yellowData.Remove(yellowData[0]);
        }
        while (greenData.Count >= rollingAverageLength)
        {
            greenData.Remove(greenData[0]);
        }

        redData.Add(PatchesWithColor(Color.red));
        blueData.Add(PatchesWithColor(Color.blue));
        yellowData.Add(PatchesWithColor(Color.yellow));
        greenData.Add(PatchesWithColor(Color.green));
    }

    private void UpdateTexts()
    {
        // Each object tagged "Slider" shows its own name and its value rounded to two decimals.
        GameObject[] sliders = GameObject.FindGameObjectsWithTag("Slider");
        // For all sliders with relevant data, change their text to show this data
        foreach (GameObject sliderObj in sliders)
        {
            Slider slide = sliderObj.GetComponent<Slider>();
            sliderObj.GetComponentInChildren<Text>().text = sliderObj.name + ": " + Math.Round(slide.value, 2);
        }
        // Display Base Growth Chance as a percentage
        Slider chance = GameObject.Find("Base Growth Chance").GetComponent<Slider>();
        // Overwrites the label the loop above may have set, so this percentage form must stay
        // after the loop; a value of 0.125 shows as 12.5%.
        chance.GetComponentInChildren<Text>().text = chance.name + ": " + Math.Round(chance.value * 100,2) + "%";

        gameTurnText.text = "Game Turn: " + gameTurn;

        // An empty list averages to 0/0, which is NaN for floats, so these labels read NaN until
        // the first turn has run. Dividing by 10.24 turns a count into a percentage of 1024 cells:
        // 256 cells show as 25%.
        redAverage.text = "Red Average: " + Mathf.Round(ListAverage(redData)) + " (" + Mathf.Round(ListAverage(redData) / 10.24f) + "%)";
        blueAverage.text = "Blue Average: " + Mathf.Round(ListAverage(blueData)) + " (" + Mathf.Round(ListAverage(blueData) / 10.24f) + "%)";
        yellowAverage.text = "Yellow Average: " + Mathf.Round(ListAverage(yellowData)) + " (" + Mathf.Round(ListAverage(yellowData) / 10.24f) + "%)";
        greenAverage.text = "Green Average: " + Mathf.Round(ListAverage(greenData)) + " (" + Mathf.Round(ListAverage(greenData) / 10.24f) + "%)";
        // All four lists grow and shrink together, so red's count stands for every colour.
        explainAverage.text = "(Rolling averages are calculated over the last " + redData.Count + " turns.)";

        // print in texts how many patches are each color
        redPatches.text = "Red Patches: " + PatchesWithColor(Color.red) + " (" + Mathf.Round(PatchesWithColor(Color.red) / 10.24f) + "%)";
        bluePatches.text = "Blue Patches: " + PatchesWithColor(Color.blue) + " (" + Mathf.Round(PatchesWithColor(Color.blue) / 10.24f) + "%)";
        yellowPatches.text = "Yellow Patches: " + PatchesWithColor(Color.yellow) + " (" + Mathf.Round(PatchesWithColor(Color.yellow) / 10.24f) + "%)";
        greenPatches.text = "Green Patches: " + PatchesWithColor(Color.green) + " (" + Mathf.Round(PatchesWithColor(Color.green) / 10.24f) + "%)";

    }

    /// <summary>
    /// Mean of the stored counts as a float.
    /// </summary>
    private float ListAverage(List<int> data)
    {
        //sum all entries in data then divide by data.Count
        float sum = 0;
        foreach (int entry in data)
        {
            sum += entry;
        }
        return sum / data.Count;
    }

    private void FlipPause()
    {
        // The label names the action the button will perform next.
        paused = !paused;
        if (paused)
        {
            pauseButton.GetComponentInChildren<Text>().text = "Resume";
        }
        else
        {
            pauseButton.GetComponentInChildren<Text>().text = "Pause";
        }
    }

    private void ResetGame()
    {
        // Reloading the scene rebuilds every object, so the turn count, the board and the players
        // all start over.
        SceneManager.LoadScene("Scene1");
    }

    private void InitializeBoard(List<Color> colors)
    {
        // Define board: attach texture to quad, rescale, initialize array of colors
        texture = new Texture2D(boardSize, boardSize);
        GetComponent<Renderer>().material.mainTexture = texture;
        // Point filtering keeps each cell a hard-edged square instead of blending it with its
        // neighbours.
        texture.filterMode = FilterMode.Point;
        colorArray = new Color[boardSize][];

        for (int x = 0; x < boardSize; x++)
        {
            colorArray[x] = new Color[boardSize];
            for (int y = 0; y < boardSize; y++)
            {
                // The int overload of Random.Range excludes the upper bound, giving an index from
                // 0 to colors.Count - 1; FloorToInt leaves it unchanged.
                int arrayIndex = Mathf.FloorToInt(UnityEngine.Random.Range(0, colors.Count));
                colorArray[x][y] = colors[arrayIndex];
            }
        }

        // First draw of the board; FixedUpdate redraws it every turn after this.
        Color[] array1D = JaggedToArray(colorArray);

        texture.SetPixels(array1D);
        texture.Apply();

        // Instantiate trackers
        for (int x = 0; x < boardSize; x++)
        {
            for (int y = 0; y < boardSize; y++)
            {
                // Trackers sit at integer positions, the same x and y that InnerTracker casts to
                // index colorArray.
                Vector3 spawnPosition = new Vector3(x, y, 0);
                GameObject newTracker = Instantiate(tracker, spawnPosition, Quaternion.identity);
                // Tracker(x, y) finds trackers by this exact name, so both places must build it
                // the same way from a Vector2.
                newTracker.name = "_Tracker " + new Vector2(spawnPosition.x, spawnPosition.y).ToString();
            }
        }
    }

    public void InstantiatePlayer(Color newColor)
    {
        // Random point at least half a cell inside each edge of the board.
        Vector3 spawnPosition = new Vector3(UnityEngine.Random.Range(0.5f, boardSize - 0.5f), UnityEngine.Random.Range(.5f, boardSize - .5f), 0);
        GameObject newPlayer = Instantiate(Player, spawnPosition, Quaternion.identity);
        // The name comes only from the colour, so the two red players share a name and only id
        // tells them apart.
        newPlayer.name = "Player " + newColor.ToString();
        newPlayer.GetComponent<PlayerMethods>().playerColor = newColor;
        newPlayer.GetComponent<PlayerMethods>().id = assignID;
        assignID++;
        newPlayer.GetComponent<Renderer>().material.color = newColor;
    }

    public void InstantiateRune()
    {
        // The int overload of Random.Range gives whole cell coordinates from 0 to boardSize - 1,
        // so runes land on tracker positions.
        Vector3 spawnPosition = new Vector3(Mathf.Floor(UnityEngine.Random.Range(0, boardSize)), Mathf.Floor(UnityEngine.Random.Range(0, boardSize)), 0);
        GameObject newRune = Instantiate(Rune, spawnPosition, Quaternion.identity);
        Renderer[] renderers = newRune.GetComponentsInChildren<Renderer>();
        foreach(Renderer rend in renderers)
        {
            // Every renderer under the rune is tinted, not only the root one.
            rend.material.color = Color.yellow;
        }
    }

    private Color[] JaggedToArray(Color[][] jagged)
    {
        // Maps colorArray[x][y] to index y * boardSize + x, the row-by-row order SetPixels uses,
        // so cell (x, y) becomes texture pixel (x, y). With boardSize 32, [3][5] lands at index
        // 163.
        Color[] array = new Color[boardSize * boardSize];
        for (int x = 0; x < boardSize; x++)
        {
            for (int y = 0; y < boardSize; y++)
            {
                array[x * boardSize + y] = jagged[y][x];
            }
        }
        return array;
    }

    private int PatchesWithColor(Color color)
    {
        // counts how many patches have a certain color
        int count = 0;
        // Uses exact Color equality, so only cells holding exactly that colour are counted.
        foreach (Color patchColor in colorArray1D)
        {
            if (patchColor == color)
            {
                count++;
            }
        }
        return count;
    }

    public Transform Tracker(int x, int y)
    {
        // Searches the scene by name on each call. x and y must be on the board, since
        // GameObject.Find returns null when nothing matches.
        return GameObject.Find("_Tracker " + new Vector2(x, y)).transform;
    }
}
