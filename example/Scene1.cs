// Scene1, built in code in place of the Unity scene file: the board, the panel and the three prefabs.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scene1
{
    // Hands the builder to the engine stand-in and loads the scene.
    public static void Load()
    {
        // Registered first, since Engine.Load looks the builder up by this name, and any later
        // load of Scene1 calls it again.
        Engine.scenes["Scene1"] = Build;
        SceneManager.LoadScene("Scene1");
    }

    private static void Build()
    {
        GameObject boardObject = new GameObject("Game Board");
        boardObject.AddComponent<Renderer>();
        BoardController board = boardObject.AddComponent<BoardController>();
        board.boardSize = 32;
        board.rollingAverageLength = 50;

        board.gameTurnText = AddText("Game Turn", null);
        // These Texts are not handed to the board here; each starts out reading its own name.
        foreach (string name in new[] { "Red Patches", "Blue Patches", "Yellow Patches", "Green Patches", "Red Average", "Blue Average", "Yellow Average", "Green Average", "Explain Average" })
        {
            AddText(name, null);
        }

        // Only Game Speed goes to the board; the values below are the sliders' starting settings,
        // which set commands change by name.
        board.gameSpeed = AddSlider("Game Speed", 0);
        AddSlider("Red Speed", 0.3f);
        AddSlider("Red Indecisiveness", 0.05f);
        AddSlider("Trail Immunity", 30);
        AddSlider("Blue Speed", 0.3f);
        AddSlider("Bite Duration", 30);
        AddSlider("Victim Speed", 0.3f);
        AddSlider("Yellow Speed", 0.3f);
        AddSlider("Rune Spawn Rate", 20);
        AddSlider("Green Speed", 0.3f);
        AddSlider("Base Growth Chance", 0.02f);
        AddSlider("Diminishing Returns", 1);
        AddSlider("Explosion Radius", 2);

        board.pauseButton = AddButton("Pause");
        board.resetButton = AddButton("Reset");

        // Prefabs: templates out of the scene, which BoardController copies into it.
        GameObject player = new GameObject("Player");
        player.tag = "Player";
        player.AddComponent<PlayerMethods>().blueBiteRadius = 1;
        SphereCollider body = player.AddComponent<SphereCollider>();
        body.radius = 0.1f;
        body.enabled = false; // BoardController enables it on turn 1
        // With a Rigidbody, Engine.Triggers tests this collider against every other enabled one;
        // trackers and runes have none, so they trigger only against players.
        player.AddComponent<Rigidbody>();
        player.AddComponent<Renderer>();
        // AddComponent queued its PlayerMethods for Start, but Engine's Start skips scripts out of
        // the scene, so only copies ever start.
        board.Player = Engine.Prefab(player);

        GameObject tracker = new GameObject("Tracker");
        tracker.tag = "Tracker";
        tracker.AddComponent<InnerTracker>();
        tracker.AddComponent<SphereCollider>().radius = 0.5f;
        GameObject range = new GameObject("Range");
        // Parented before Prefab, so the range leaves the scene with the tracker, and Instantiate
        // copies it too, with parentTracker pointing at the tracker's copy.
        range.transform.parent = tracker.transform;
        range.AddComponent<OuterTracker>().parentTracker = tracker;
        // Against the player's 0.1, this range touches while centres are under 3.1 apart; the
        // tracker's own 0.5 touches under 0.6.
        range.AddComponent<SphereCollider>().radius = 3;
        board.tracker = Engine.Prefab(tracker);

        GameObject rune = new GameObject("Rune");
        rune.tag = "Rune";
        rune.AddComponent<Rune>();
        rune.AddComponent<SphereCollider>().radius = 0.5f;
        GameObject glyph = new GameObject("Glyph");
        glyph.transform.parent = rune.transform;
        glyph.AddComponent<Renderer>();
        board.Rune = Engine.Prefab(rune);
    }

    // A Text that reads its name, below parent where one is given.
    private static Text AddText(string name, GameObject parent)
    {
        // A label under a control is named "Text", so GameObject.Find by a slider's or button's
        // name reaches the control, not its label.
        GameObject obj = new GameObject(parent == null ? name : "Text");
        if (parent != null)
        {
            obj.transform.parent = parent.transform;
        }
        Text text = obj.AddComponent<Text>();
        text.text = name;
        return text;
    }

    private static Slider AddSlider(string name, float value)
    {
        GameObject obj = new GameObject(name);
        obj.tag = "Slider";
        AddText(name, obj);
        Slider slider = obj.AddComponent<Slider>();
        slider.value = value;
        return slider;
    }

    private static Button AddButton(string name)
    {
        GameObject obj = new GameObject(name);
        AddText(name, obj);
        return obj.AddComponent<Button>();
    }
}
