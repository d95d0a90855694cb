/*
 * Gives each player its per-turn behaviour. BoardController calls TakeTurn once per turn; it picks
 * a speed and a target by playerColor, or by the victim state while the player is bitten, and then
 * moves toward that target. Red retargets at random and counts down immunity on cells it has
 * painted; yellow spawns and chases runes; blue bites nearby players of other colours; green
 * spreads its own cells. Targets are mostly trackers whose colour differs from targetColor.
 * TrackersInRange is filled by the trackers' outer colliders and ImmuneTrackers by their inner
 * ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
public class PlayerMethods : MonoBehaviour
{

    public BoardController boardController;
    public int id;
    /// <summary>
    /// Largest distance moved per turn. Each colour's update sets it from its slider before
    /// AdvanceToTarget uses it.
    /// </summary>
    public float speed;

    public Color playerColor;
    /// <summary>
    /// Colour this player paints and seeks. It equals playerColor except while the player is
    /// bitten, when Bite sets it to blue.
    /// </summary>
    public Color targetColor;
    public Transform target;

    private Slider redSpeed;
    private Slider blueSpeed;
    public Slider yellowSpeed;
    public Slider greenSpeed;
    public Slider redIndecisiveness;
    public Slider trailImmunity;
    public Slider RuneSpawnRate;
    public float blueBiteRadius;
    private Slider biteDuration;
    private Slider victimSpeed;
    /// <summary>
    /// Turns left in the bitten state, set by the biting player's Bite.
    /// </summary>
    private int timeLeft;
    public Slider baseGrowthChance;
    public Slider diminishingReturns;

    /// <summary>
    /// Trackers near this player, kept up to date by OuterTracker enter and exit events;
    /// ChooseTarget looks here first.
    /// </summary>
    public List<GameObject> TrackersInRange = new List<GameObject>();

    /// <summary>
    /// Trackers this red player has painted that are still immune. RedUpdate counts them down, and
    /// InnerTracker removes itself once its countdown reaches zero.
    /// </summary>
    public List<GameObject> ImmuneTrackers = new List<GameObject>();


    // Start is called before the first frame update
    void Start()
    {
        boardController = GameObject.Find("Game Board").GetComponent<BoardController>();
        target = transform;
        targetColor = playerColor;
        redSpeed = GameObject.Find("Red Speed").GetComponent<Slider>();
        redIndecisiveness = GameObject.Find("Red Indecisiveness").GetComponent<Slider>();
        trailImmunity = GameObject.Find("Trail Immunity").GetComponent<Slider>();
        blueSpeed = GameObject.Find("Blue Speed").GetComponent<Slider>();
        biteDuration = GameObject.Find("Bite Duration").GetComponent<Slider>();
        victimSpeed = GameObject.Find("Victim Speed").GetComponent<Slider>();
        yellowSpeed = GameObject.Find("Yellow Speed").GetComponent<Slider>();
        RuneSpawnRate = GameObject.Find("Rune Spawn Rate").GetComponent<Slider>();
        greenSpeed = GameObject.Find("Green Speed").GetComponent<Slider>();
        baseGrowthChance = GameObject.Find("Base Growth Chance").GetComponent<Slider>();
        // Sliders are found by object name, so the scene must contain each of them before any turn
        // runs.
        diminishingReturns = GameObject.Find("Diminishing Returns").GetComponent<Slider>();
    }

    public void TakeTurn()
    {
        // A bitten player's tag is "PlayerVictim", so it skips its own colour behaviour until
        // VictimUpdate restores "Player".
        if (tag.Contains("Victim"))
        {
            VictimUpdate();
        }
        else
        {
            if (playerColor == Color.red) RedUpdate();
            if (playerColor == Color.yellow) YellowUpdate();
            if (playerColor == Color.blue) BlueUpdate();
            if (playerColor == Color.green) GreenUpdate();
        }
        AdvanceToTarget(target);
    }

    public void RedUpdate()
    {
        speed = redSpeed.value;
        float indecisiveness = redIndecisiveness.value;
        // Indecisiveness is the chance per turn of switching target: a value of 0.2 retargets on
        // about one turn in five.
        if (UnityEngine.Random.value<indecisiveness)
        {
            target = ChooseTarget(targetColor);
        }

        // Each red turn first clamps every countdown to the current slider value, so lowering the
        // slider shortens running immunities, and then subtracts one turn. The countdown stalls
        // while this player is not running RedUpdate.
        foreach(GameObject obj in ImmuneTrackers)
        {
            InnerTracker it = obj.GetComponent<InnerTracker>();
            if (it.immunityDuration > trailImmunity.value)
            {
                it.immunityDuration = trailImmunity.value;
            }
            it.immunityDuration--;
        }
    }
    public void YellowUpdate()
    {
        speed = yellowSpeed.value;
        // This is int % float: with a rate of 10, runes spawn on turns 10, 20, 30 and so on.
        if (boardController.gameTurn % RuneSpawnRate.value == 0)
        {
            boardController.InstantiateRune();
        }
        // Targets the nearest rune anywhere on the board; with none present, the previous target
        // is kept.
        Transform rune = FindClosestObjectWithTag("Rune");
        if (rune != null)
        {
            target = rune;
        }
    }
    public void BlueUpdate()
    {
        speed = blueSpeed.value;
        // Only objects tagged exactly "Player" are found, so players who are already bitten are
        // neither bitten again nor chased.
        GameObject[] allPlayers = GameObject.FindGameObjectsWithTag("Player");
        List<Transform> validTargets = new List<Transform>();
        foreach (GameObject PlayerObj in allPlayers)
        {
            if (PlayerObj.GetComponent<PlayerMethods>().playerColor != playerColor)
            {
                validTargets.Add(PlayerObj.transform);
            }
        }
        foreach (Transform playerPos in validTargets)
        {
            // Squared distances avoid a square root. Every other-coloured player inside the radius
            // is bitten on the same turn.
            if ((playerPos.transform.position-transform.position).sqrMagnitude < blueBiteRadius*blueBiteRadius)
            {
                Bite(playerPos);
            }
        }
        // Chases the nearest other-coloured player. With none left, AdvanceToTarget keeps the old
        // target or chooses a tracker.
        if (validTargets.Count > 0)
        {
            target = FindClosestObjectinList(validTargets);
        }
    }
    public void VictimUpdate()
    {
        speed = victimSpeed.value;
        // Bite sets timeLeft to the slider's whole value, so this matches on the first victim
        // turn. The victim then heads for a cell that is not blue, and it repaints that cell blue.
        if (timeLeft==biteDuration.value)
        {
            target = ChooseTarget(Color.blue);
        }
        // With a duration of 5, timeLeft reaches 0 on the victim's fifth turn and the player
        // becomes normal again; it keeps its current target until it reaches it.
        timeLeft--;
        if (timeLeft == 0)
        {
            tag = "Player";
            targetColor = playerColor;
        }
    }
    public void Bite(Transform victim)
    {
        // Changes another player's state directly; timeLeft is private, but it is accessible
        // because both objects are PlayerMethods.
        victim.tag = "PlayerVictim";
        PlayerMethods victimObj = victim.GetComponent<PlayerMethods>();
        victimObj.timeLeft = (int)biteDuration.value;
        victimObj.targetColor = Color.blue;
    }
    public void GreenUpdate()
    {
        speed = greenSpeed.value;
        GameObject[] allTrackers = GameObject.FindGameObjectsWithTag("Tracker");
        List<Transform> goodTrackers = new List<Transform>();
        foreach (GameObject tracker in allTrackers)
        {
            if (tracker.GetComponentInChildren<InnerTracker>().trackerColor == targetColor)
            {
                goodTrackers.Add(tracker.transform);
            }
        }
        // Share of all trackers already in this player's colour. With no trackers this is 0/0,
        // which is NaN, and no growth roll succeeds.
        float trackerDensity = (float)goodTrackers.Count/allTrackers.Length;
        // Growth slows as coverage rises: base 0.1, diminishing returns 0.5 and density 0.4 give
        // 0.1 × (1 − 0.2) = 0.08.
        float chance = baseGrowthChance.value * (1-(diminishingReturns.value * trackerDensity));
        foreach(Transform tracker in goodTrackers)
        {
            // Each matching tracker rolls on its own, so the expected number of Grow calls is the
            // chance times their count.
            if (UnityEngine.Random.value < chance)
            {
                tracker.GetComponent<InnerTracker>().Grow();
            }
        }
    }

    /// <summary>
    /// The arrival test is exact equality, which MoveTowards reaches because it stops on the target
    /// once within speed. The turn that arrives does not move; it only picks the next target. A
    /// destroyed target, such as a rune that has been taken, compares equal to null in Unity and
    /// also triggers a new choice.
    /// </summary>
    public void AdvanceToTarget(Transform targetTransform)
    {
        // If I don't have a target already, or if I have arrived at my target,
        if (target == null || (targetTransform.position - transform.position).sqrMagnitude == 0f)
        {
            // Set a new target
            target = ChooseTarget(targetColor);
        }
        // Otherwise, step one step closer to the position of my target.
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, targetTransform.position, speed);
        }
    }

    /// <summary>
    /// The parameter shadows the targetColor field and names the colour to avoid. The method
    /// prefers a random non-matching tracker in range; failing that, it takes the nearest
    /// non-matching tracker on the whole board. It returns null if every tracker already has that
    /// colour, and AdvanceToTarget then retries on the next turn.
    /// </summary>
    public Transform ChooseTarget(Color targetColor)
    {
        // Create a list to put (a) good target(s) in
        List<Transform> validTargets = new List<Transform>();

        // Check over the colliders of trackers within range
        foreach (GameObject tracker in TrackersInRange)
        {
            InnerTracker trackerScript = tracker.GetComponent<InnerTracker>();
            // If they don't match the target color...
            if (trackerScript.trackerColor != targetColor)
            {
                // ... put their transforms in the list.
                validTargets.Add(tracker.transform);
            }
        }
        Transform ret;
        // If none of the trackers in range are good targets,
        if (validTargets.Count == 0)
        {
            // The whole-board scan is only the fallback, since it searches every tracker.
            GameObject[] trackers = GameObject.FindGameObjectsWithTag("Tracker");
            foreach (GameObject tracker in trackers)
            {
                InnerTracker trackerScript = tracker.GetComponent<InnerTracker>();
                // If they don't match the target color...
                if (trackerScript.trackerColor != targetColor)
                {
                    // ... put their transforms in the list.
                    validTargets.Add(tracker.transform);
                }
            }

            // calculate the nearest valid target using the position of the player.
            ret = FindClosestObjectinList(validTargets);
        }
        else
        {
            // choose a random one of the good trackers.
            int selection = Mathf.FloorToInt(UnityEngine.Random.Range(0, validTargets.Count));
            ret = validTargets[selection];
        }

        return ret;
    }

    /// <summary>
    /// Linear scan over squared distances. Ties keep the earlier object, and no match returns null.
    /// </summary>
    private Transform FindClosestObjectWithTag(string tagname)
    {
        GameObject[] objects = GameObject.FindGameObjectsWithTag(tagname);
        if (objects.Length > 0)
        {
            GameObject nearestObject = objects[0];
            float minDist = (objects[0].transform.position - transform.position).sqrMagnitude;
            for (int i = 1; i < objects.Length; i++)
            {
                float dist = (objects[i].transform.position - transform.position).sqrMagnitude;
                if (dist < minDist)
                {
                    minDist = dist;
                    nearestObject = objects[i];
                }
            }
            return nearestObject.transform;
        }
        return null;
    }

    /// <summary>
    /// The same scan over a given list; an empty list returns null.
    /// </summary>
    private Transform FindClosestObjectinList(List<Transform> List)
    {
        if (List.Count > 0)
        {
            Transform nearestObject = List[0];
            float minDist = (List[0].transform.position - transform.position).sqrMagnitude;
            for (int i = 1; i < List.Count; i++)
            {
                float dist = (List[i].transform.position - transform.position).sqrMagnitude;
                if (dist < minDist)
                {
                    minDist = dist;
                    nearestObject = List[i];
                }
            }
            return nearestObject;
        }
        return null;
    }
}
