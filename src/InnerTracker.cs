using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One patch of the board. It mirrors the colorArray cell at its own integer position and can be
/// locked by a red trail.
/// </summary>
public class InnerTracker : MonoBehaviour
{
    public Color trackerColor;
    public BoardController boardController;
    public bool canChange;

    public float immunityDuration;
    public GameObject RedPlayer;

    // Start is called before the first frame update
    void Start()
    {
        boardController = GameObject.Find("Game Board").GetComponent<BoardController>();

        // The casts truncate, which is exact because trackers spawn at integer coordinates. This
        // relies on the board's Start having filled colorArray before spawning trackers.
        trackerColor = boardController.colorArray[(int)transform.position.x][(int)transform.position.y];
        canChange = true;
    }

    void Update()
    {
        // Only RedUpdate counts immunityDuration down. It starts at 0, so new trackers are
        // changeable at once.
        if(immunityDuration <= 0)
        {
            canChange = true;

            if (RedPlayer != null) RedPlayer.GetComponent<PlayerMethods>().ImmuneTrackers.Remove(this.gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // If a player enters my collider...
        if (other.tag.Contains("Player"))
        {
            PlayerMethods player = other.gameObject.GetComponent<PlayerMethods>();
            // change my color to his target color, with some exceptions
            ChangePatchColor(player.targetColor);
            // if that color is red, I will be immune to further influence for the duration
            // of the red's trail immunity slider presently.
            if (player.targetColor == Color.red)
            {
                RedPlayer = other.gameObject;
                immunityDuration = player.trailImmunity.value;
                canChange = false;
                // Re-entering while immune adds this tracker again, and each entry is then
                // decremented every turn.
                player.ImmuneTrackers.Add(this.gameObject);
            }
        }
    }

    public void ChangePatchColor(Color newColor)
    {
        if (canChange)
        {
            boardController.colorArray[(int)transform.position.x][(int)transform.position.y] = newColor;
            trackerColor = newColor;
        }
    }

    public void Grow()
    {
        // The collider checks for all other trackers that are in a certain radius of the one
        // executing this function.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, 1.1f);
        List<Collider> validColliders = new List<Collider>();
        foreach(Collider collider in hitColliders)
        {
            // For each tracker around me... add it to the "valid colliders" list if it isn't
            // green.
            if(collider.CompareTag("Tracker"))
            {
                if(collider.gameObject.GetComponent<InnerTracker>().trackerColor != Color.green)
                {
                    validColliders.Add(collider);
                }
            }
        }

        if(validColliders.Count > 0) // if the list isn't empty
        {
            int randomIndex = UnityEngine.Random.Range(0, validColliders.Count); // pick a random tracker from the valid list
            // Set its color to green
            validColliders[randomIndex].gameObject.GetComponent<InnerTracker>().ChangePatchColor(Color.green);
        }
    }
}
