using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wider trigger around a tracker. It keeps each player's TrackersInRange current as players pass
/// by.
/// </summary>
public class OuterTracker : MonoBehaviour
{
    public GameObject parentTracker;

    void OnTriggerEnter(Collider other)
    {
        // If a player enters my collider...
        if (other.tag.Contains("Player"))
        {
            PlayerMethods player = other.GetComponent<PlayerMethods>();

            // Any exception from Add is logged with the tag and swallowed, so the trigger callback
            // completes.
            try
            {
                player.TrackersInRange.Add(parentTracker); // add this tracker to the player's target list
            }
            catch
            {
                print(other.tag);
                print(other.tag.Contains("Player"));
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // if a player exits my collider (is no longer in range)...
        if (other.tag.Contains("Player"))
        {

            PlayerMethods player = other.GetComponent<PlayerMethods>();
            
            // List.Remove drops one occurrence, and does nothing if the tracker is absent.
            player.TrackersInRange.Remove(parentTracker); // remove this tracker from player's target list
        }
    }
}
