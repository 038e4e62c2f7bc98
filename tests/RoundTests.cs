/*
 * Follows a round from joining to the win screen. Play.Round joins two pads, the crowd and
 * objectives appear by 19:16, and at midnight the finish data is filled and the end screen loads.
 * Results are checked against the prefab manager's records of what it instantiated for each
 * player.
 */
using System.Linq;
using PlayerInstance;
using UnityEngine;
using Xunit;

/// <summary>Jobs 4, 5, 15 and 16: joining, the objectives, the end of the round and the win screen.</summary>
public class RoundTests
{
    static int Npcs { get { return Object.FindObjectsOfType<NpcScript>().Length; } }

    [Fact]
    public void GamepadsJoinAtTheEntranceEachWithALookOfItsOwnAndTheCrowdComesIn()
    {
        Play.Round();
        var players = Object.FindObjectsOfType<Player>();
        // Controllers 0 and 1 each have a player, each with a character and hat pair that no other
        // player shares. A further A press adds no third player.
        Assert.Equal(new[] { 0, 1 }, players.Select(p => p.ControllerIndex).OrderBy(i => i));
        var looks = players.Select(p => p.GetComponentInChildren<SetDatHatUp>())
            .Select(look => look.name + look.m_hatObject.sprite.name).ToList();
        Assert.Equal(2, looks.Distinct().Count());
        Assert.True(Game.assets.controllerManager.IsRegistered(1));

        Play.Press(0, "aButton");
        Assert.Equal(2, Object.FindObjectsOfType<Player>().Length);

        Play.Do("wait 2");
        // Two seconds after joining, 1 to 3 NPCs have come in.
        Assert.InRange(Npcs, 1, 3);
        Play.Until(19, 16);
        // 3 characters with 4 hats: 2 looks worn by players, 2 kept for the open slots.
        Assert.Equal(8, Npcs);
    }

    [Fact]
    public void OnceTheDoorsHaveClosedTheInstantiatedObjectsHoldEachNpcOnce()
    {
        Play.Round();
        Play.Until(19, 16);
        var instantiated = Game.assets.prefabManager.GetAllInstantiatedObjects();
        // The instantiated list holds no duplicates, and its length is the NPC count plus the two
        // players.
        Assert.Equal(instantiated.Count, instantiated.Distinct().Count());
        Assert.Equal(Npcs + 2, instantiated.Count);
    }

    [Fact]
    public void WhenTheDoorsCloseEachPlayerGetsTwoObjectivesAndAGuestToMeetShownAsRows()
    {
        Play.Round();
        Play.Until(19, 16);
        foreach (var index in new[] { 0, 1 })
        {
            var player = Play.Player(index);
            // Each player gets three objectives: two distinct ones that are neither None nor
            // Cheering, then a Cheering one aimed at another player. They are listed in the same
            // order as the rows under ObjectiveList0 or ObjectiveList1.
            Assert.Equal(3, player.objectives.Length);
            Assert.NotEqual(player.objectives[0].objectiveType, player.objectives[1].objectiveType);
            Assert.DoesNotContain(player.objectives.Take(2), o => o.objectiveType == ObjectiveEnum.None || o.objectiveType == ObjectiveEnum.Cheering);
            Assert.Equal(ObjectiveEnum.Cheering, player.objectives[2].objectiveType);
            Assert.NotEqual(player.gameObject, player.objectives[2].playerToCheer);
            var rows = Play.Find<UIObjectiveList>("ObjectiveList" + index).GetComponentsInChildren<UIObjective>();
            Assert.Equal(player.objectives.Select(o => o.uiObjective), rows);
        }

        // The right bumper turns only player 0's first row blue, and it is white again after 1.1
        // seconds.
        Play.Press(0, "rightBumper");
        Assert.Equal(new Color(0, 0, 1, 1), Play.Player(0).objectives[0].uiObjective.background.color);
        Assert.Equal(new Color(1, 1, 1, 1), Play.Player(1).objectives[0].uiObjective.background.color);
        Play.Do("wait 1.1");
        Assert.Equal(new Color(1, 1, 1, 1), Play.Player(0).objectives[0].uiObjective.background.color);
    }

    [Fact]
    public void PlayersOnAnyGamepadSlotsMeetOneAnotherEachWhenNoNpcCameIn()
    {
        // Seed 12 leaves the last player only its own character to draw.
        Play.Launch(12);
        // With NPC spawns set to 0 and pads on slots 0, 2 and 3, each player can only be drawn
        // another player to meet.
        Assets.Set(Game.assets.prefabManager, "m_numberOfNpcSpawns", 0);
        Play.Do("joystick 0 Pad", "joystick 2 Pad", "joystick 3 Pad", "wait 1.1", "mouse down Telephone", "wait 1.2",
            "press controller_0_aButton", "press controller_2_aButton", "press controller_3_aButton", "wait 0.1");
        // Drawing the guests to meet hung once only a player's own character was left.
        var closing = System.Threading.Tasks.Task.Run(() => Play.Until(19, 16));
        Assert.True(closing.Wait(10000));

        var players = Object.FindObjectsOfType<Player>();
        // Three players with three distinct targets, none of them themselves, means each player is
        // met by exactly one other.
        Assert.Equal(3, players.Select(p => p.objectives[2].playerToCheer).Distinct().Count());
        foreach (var player in players)
        {
            Assert.NotEqual(player.gameObject, player.objectives[2].playerToCheer);
            var rows = Play.Find<UIObjectiveList>("ObjectiveList" + player.ControllerIndex).GetComponentsInChildren<UIObjective>();
            Assert.Equal(player.objectives.Select(o => o.uiObjective), rows);
        }
    }

    [Fact]
    public void AtMidnightPlayersFreezeTheirResultsAreKeptAndTheWinScreenLoads()
    {
        Play.Round();
        var players = Object.FindObjectsOfType<Player>();
        Play.Until(23, 59);
        // The objective arrays are taken at 23:59. Within 0.3 seconds the end screen is loaded and
        // every player is blocked.
        var objectives = players.Select(p => p.objectives).ToList();
        Play.Do("wait 0.3");

        Assert.NotNull(Object.FindObjectOfType<EndScreenManager>());
        Assert.All(players, p => Assert.True(p.Blocked));
        var data = Game.assets.finishData.PlayerDatas;
        var created = Game.assets.prefabManager.GetPlayerInstancesCreations();
        // Finish data entries follow the order of the players array. Each holds the very objective
        // array, character prefab and hat recorded for that player.
        for (int i = 0; i < 2; i++)
        {
            var creation = created.Single(c => c.PlayerInstance.Equals(players[i].gameObject));
            Assert.Equal(players[i].ControllerIndex, data[i].ControllerIndex);
            Assert.Same(creation.CharacterPrefab, data[i].Character);
            Assert.Same(creation.Hat, data[i].Hat);
            Assert.Same(objectives[i], data[i].Objectives);
            Assert.False(data[i].PlayerKilled);
        }
    }

    [Fact]
    public void WinScreenRaisesEachPillarByItsObjectivesAndADeadPlayerDiesThenAGoesBackToTheMenu()
    {
        // Seed 9 gives player 0 the guestbook.
        Play.Round(9);
        Play.Until(19, 16);
        // Player 0 poisons player 1's drink, player 1 drinks it, and player 0 signs the guestbook
        // before the clock reaches midnight.
        Play.Press(0, "yButton");
        Assert.True(Play.Player(1).GetComponent<Drink>().m_drinkPoisened);
        Play.Press(1, "xButton");
        Play.WalkTo(0, Play.Find<Interaction.Guestbook>().transform);
        Play.Press(0, "aButton");
        Play.Until(0, 0);
        Play.Do("wait 4");

        var data = Game.assets.finishData.PlayerDatas;
        var manager = Object.FindObjectOfType<EndScreenManager>();
        var pillars = manager.pillarTops;
        // The dead entry belongs to controller 1. The living player's pillar has risen to about
        // 1.5 with its light on, while the dead player's stays at 1, plays Die and has its light
        // off.
        int dead = data.FindIndex(d => d.PlayerKilled);
        Assert.Equal(1, data[dead].ControllerIndex);
        Assert.InRange(pillars[1 - dead].transform.position.y, 1.45f, 1.55f);
        Assert.Equal(1f, pillars[dead].transform.position.y, 2);
        Assert.True(pillars[dead].GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Die"));
        Assert.True(manager.lights[1 - dead].activeSelf);
        Assert.False(manager.lights[dead].activeSelf);

        // A on the win screen brings the menu back.
        Play.Press(0, "aButton");
        Assert.NotNull(Object.FindObjectOfType<MenuManager>());
    }
}
