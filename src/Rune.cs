using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pickup that yellow players seek. Touching it with yellow recolours nearby patches.
/// </summary>
public class Rune : MonoBehaviour
{
    public Slider explosionRadius;

    // Start is called before the first frame update
    void Start()
    {
        explosionRadius = GameObject.Find("Explosion Radius").GetComponent<Slider>();
    }

    void OnTriggerStay(Collider other)
    {
        // If a player stays in it...
        if (other.tag.Contains("Player"))
        {
            // ...check the player's color; If yellow --
            PlayerMethods player = other.GetComponent<PlayerMethods>();
            if (player.playerColor == Color.yellow)
            {
                // -- explode in yellow,
                Explosion(Color.yellow);
                // and then have the player refresh target without taking a move.
                player.ChooseTarget(Color.yellow);
            }
            // Destroy takes effect at the end of the frame, not immediately.
            Destroy(gameObject);
        }
    }

    private void Explosion(Color explosionColor)
    {
        // Identify all the trackers in range.
        GameObject[] trackers = GameObject.FindGameObjectsWithTag("Tracker");
        foreach (GameObject tracker in trackers)
        {
            // Squared distances are compared against the squared radius. ChangePatchColor still
            // spares immune red patches.
            if (Vector3.SqrMagnitude(transform.position - tracker.transform.position) <= explosionRadius.value * explosionRadius.value)
            {
                // Change them to a new color.
                tracker.GetComponent<InnerTracker>().ChangePatchColor(explosionColor);
            }
        }
    }
}
