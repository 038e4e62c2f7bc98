using System;
using System.Collections.Generic;
using System.Linq;
using PlayerInstance;
using UnityEngine;

/// <summary>
/// An objective that has the potential of being generated when
/// the scene has a guestbook and a phone.
/// </summary>
public enum PossibleObjectives
{
    Guestbook,
    Phone,
    StealPainting
}
/// <summary>
/// The purpose of this Manager is to
/// define objective and distribute them to each player.
/// It does so by looping trough the Playerinstances, telling them
/// what we want them to do. Other later added objectives could be easily
/// integrated and planned by using the type ObjectiveData.
/// Additionally, it relies that each player has a
/// valid controllerId passed to it, by the PrefabManager.
/// It defines the last objective for each player, which
/// tries to them meet with a given other player's character.
/// </summary>
public class ObjectiveManager : MonoBehaviour
{
    public UIObjectiveList[] UIObjectiveLists;
    [SerializeField] Sprite guestBookSprite;
    [SerializeField] Sprite phoneSprite;
    public int numPlayers = 4;
    public int numObjectivesPerPlayer = 3;
    private ObjectiveData[][] objectivesForAllPlayers;
    private void Awake()
    {
        objectivesForAllPlayers = new ObjectiveData[numPlayers][];
    }
    public ObjectiveData[] GetObjectivesForPlayer(int playerIndex)
    {
        return objectivesForAllPlayers[playerIndex];
    }
    private ObjectiveData GenerateNewObjective(int playerIndex)
    {
        ObjectiveEnum type;
        //generate objectiveenum from random element in possibleOption enum
        //attempt until a unique one is found
        do
        {
            // StealPainting is one entry here, but Parse expands it into four distinct painting
            // objectives, so a player can receive several paintings.
            PossibleObjectives chosenType = (PossibleObjectives)Enum.GetValues(typeof(PossibleObjectives)).GetValue(UnityEngine.Random.Range(0, Enum.GetValues(typeof(PossibleObjectives)).Length));
            type = Parse(chosenType);
            Debug.Log("chosen type: " + type);
        } while (objectivesForAllPlayers[playerIndex].Any(existing => existing.objectiveType == type));

        ObjectiveData objectiveData = new ObjectiveData();
        objectiveData.objectiveType = type;
        objectiveData.completed = false;
        switch (type)
        {
            case ObjectiveEnum.StealPaintingBottomLeft:
            case ObjectiveEnum.StealPaintingTopLeft:
            case ObjectiveEnum.StealPaintingFarRight:
            case ObjectiveEnum.StealPaintingMidRight:
                Interaction.StealPainting[] stealObjects = FindObjectsOfType<Interaction.StealPainting>();
                Interaction.StealPainting painting = null;
                foreach (Interaction.StealPainting obj in stealObjects)
                {
                    if (obj.m_objective == type)
                    {
                        painting = obj;
                        break;
                    }
                }
                if (painting != null)
                {
                    objectiveData.description += "Steal";
                    objectiveData.uiObjective = UIObjectiveLists[playerIndex].AddNewObjective(objectiveData.description, painting.GetComponent<SpriteRenderer>().sprite, null);
                    break;
                }
                else
                {
                    // If the chosen painting is absent from the scene, generation starts over with
                    // a fresh random pick.
                    return GenerateNewObjective(playerIndex);
                }
            case ObjectiveEnum.Phone:
                objectiveData.timeBased = false;
                objectiveData.description += objectiveData.objectiveType;
                objectiveData.uiObjective = UIObjectiveLists[playerIndex].AddNewObjective("Talk", null, phoneSprite);
                break;
            case ObjectiveEnum.Guestbook:
                objectiveData.timeBased = false;
                objectiveData.description += objectiveData.objectiveType;
                objectiveData.uiObjective = UIObjectiveLists[playerIndex].AddNewObjective("Write", null, guestBookSprite);
                break;

            default:
                objectiveData.timeBased = false;
                objectiveData.description += objectiveData.objectiveType;
                objectiveData.uiObjective = UIObjectiveLists[playerIndex].AddNewObjective(objectiveData.description);
                break;
        }
        return objectiveData;
    }
    /// <summary>
    /// Map the PossibleObjectives to a more general ObjectiveEnum
    /// </summary>
    /// <param name="e">a concrete type that has been chosen</param>
    private ObjectiveEnum Parse(PossibleObjectives e)
    {
        switch (e)
        {
            case PossibleObjectives.Guestbook:
                return ObjectiveEnum.Guestbook;
            case PossibleObjectives.Phone:
                return ObjectiveEnum.Phone;
            case PossibleObjectives.StealPainting:
                // This assumes the four painting values follow StealPaintingBottomLeft
                // consecutively in ObjectiveEnum. For example, a roll of 2 yields BottomLeft + 2.
                return ObjectiveEnum.StealPaintingBottomLeft + UnityEngine.Random.Range(0, 4);
        }
        return ObjectiveEnum.None;
    }
    /// <summary>
    /// Generic method that comprehends all the logic to
    /// assign valid objectives for each passed player instance.
    /// First, general stealing tasks are assigned, followed by
    /// a second, final objective: Specifically meet with player 'x'.
    /// I tried a double-for-loop-commutative approach to the problem.
    /// Checks for invalid playerinstances and collisions would have been 
    /// quite hard to implement this or even needed to be, so I let
    /// the list and array handle all the checks of
    /// objects in the list.
    /// </summary>
    /// <param name="allObjectInstances"> 
    /// Arrays of descriptors of each character, preconfigured in the scene.
    /// there just the two sprites that are shown in game as evidence
    /// for one player.
    /// </param>
    /// <param name="playerInstances"> the actually passed playerinstances assigned pooled in the PrefabManager </param>
    public void AddPlayerObjectives(
        List<GameObject> allObjectInstances,
        List<GameObject> playerInstances
    )
    {
        // Each player's objectives and list are found by its controller index.
        var controllerIndices = playerInstances.Select(p => p.GetComponent<Player>().ControllerIndex).ToList();
        foreach (int i in controllerIndices)
        {
            var objectivesForCPlayers = new LinkedList<string> { };
            // The last slot is left empty here and later filled with the meet objective.
            objectivesForAllPlayers[i] = new ObjectiveData[numObjectivesPerPlayer];
            /* The next loop, assign all objectives uniquely, and keep track of
               their descriptions in a linked list. */
            for (int j = 0; j < numObjectivesPerPlayer - 1; j++)
            {
                objectivesForAllPlayers[i][j] = GenerateNewObjective(i);
                objectivesForCPlayers.AddLast(objectivesForAllPlayers[i][j].description);
            }
        }
        /* Repeat this procedure, but find the other playerinstance in a list of
           randomly shuffled values. We do this in the basis of controller-ids, so an objectivemanager who wishes to get valid
           objectives for the players passed, one can obtain them this way, 
           */
        int[] allShuffledValues = Enumerable.Repeat(-1, 4).ToArray();
        foreach (int i in controllerIndices)
        {
            // retrieve the correct playerInstance
            GameObject playerInstance = null;

            // Player i is the one on controller index i.
            foreach (var it in playerInstances)
            {
                if (it.GetComponent<Player>().ControllerIndex == i)
                {
                    playerInstance = it;
                    break;
                }
            }

            var tNext = UnityEngine.Random.Range(0, allObjectInstances.Count);
            // When only this player's own character is left, it takes an earlier player's pick
            // and hands that player its own character instead, so the loop below ends.
            int own = allObjectInstances.IndexOf(playerInstance);
            int earlier = Array.FindIndex(allShuffledValues, v => v >= 0);
            if (earlier >= 0 && Enumerable.Range(0, allObjectInstances.Count).Except(allShuffledValues).SequenceEqual(new[] { own }))
            {
                tNext = allShuffledValues[earlier];
                allShuffledValues[earlier] = own;
            }

            while (/* Check if this value has already been taken, and 
                      re-search for an unique value randomly */
                allShuffledValues.Contains(tNext)
                || /* Check if the shuffled value taken is identical to
                      our playerInstance, remove that possibility completely */
                allObjectInstances[tNext].Equals(playerInstance)
            )
            {
                tNext = UnityEngine.Random.Range(0, allObjectInstances.Count);
            }
            /* insert --> should now be a unique index, but a valid one concerning who ended up in the game */
            allShuffledValues[i] = tNext;
        }
        /* Let the last objectives come in action... */
        foreach (int i in controllerIndices)
        {
            GameObject meetCharacter = allObjectInstances[allShuffledValues[i]];

            Sprite hat = meetCharacter.GetComponentInChildren<PlayerInstance.SetDatHatUp>().m_hatObject.sprite;
            Sprite head = meetCharacter.GetComponentInChildren<PlayerInstance.SetDatHatUp>().m_headObject.sprite;

            objectivesForAllPlayers[i][numObjectivesPerPlayer - 1] = new ObjectiveData
            {
                description = "Meet",
                objectiveType =  ObjectiveEnum.Cheering,
                uiObjective = UIObjectiveLists[i].AddNewObjective("Meet", hat, head),
                playerToCheer = meetCharacter
            };
            Debug.Log("cheer objective for player " + i + " is " + meetCharacter.name);
        }
        // Players read their objectives only after every slot, including the meet objective, has
        // been filled.
        foreach (var player in FindObjectsOfType<PlayerInstance.Player>())
        {
            player.InitObjectives();
        }
    }

    /// <summary>
    /// This formats the clock time with zero padding. For example, 9 hours and 5 minutes becomes
    /// "09:05".
    /// </summary>
    private string TimeToHHMMString(float t)
    {
        string str = string.Empty;
        int gcHour = Timeline.GetClockHour(t);
        int gcMinute = Timeline.GetClockMinute(t);
        str = ((gcHour < 10) ? "0" + gcHour + ":" : gcHour + ":");
        str += ((gcMinute < 10) ? "0" + gcMinute : string.Empty + gcMinute);
        return str;
    }
}
