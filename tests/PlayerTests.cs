/*
 * Plays rounds with two gamepads to check walking, using objectives, poisoning with Y, drinking
 * with X and cheering with B. Most tests call Play.Calm so NPCs start no jobs, wait until 19:16,
 * walk a player with Play.WalkTo and tap buttons with Play.Press. The chosen seeds fix which
 * objectives and which guest to meet each player draws.
 */
using System.Linq;
using Interaction;
using PlayerInstance;
using UnityEngine;
using Xunit;

/// <summary>Jobs 6 to 10: walking, using things, poisoning, drinking and cheering.</summary>
public class PlayerTests
{
    static bool Completed(Player player, ObjectiveEnum type)
    {
        // True when any of the player's objectives of that type is marked completed.
        return player.objectives.Any(o => o.objectiveType == type && o.completed);
    }

    static bool Playing(UnityEngine.Audio.AudioMixerGroup group)
    {
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.outputAudioMixerGroup == group && s.isPlaying);
    }

    [Fact]
    public void TheLeftStickWalksThePlayerAndABlockedPlayerStandsStill()
    {
        Play.Round();
        Play.Calm();
        var player = Play.Player(0).transform;
        Play.Do("axis controller_0_leftStickX 1", "wait 0.5", "axis controller_0_leftStickX 0", "wait 0.5");
        // Half a second at full right moves player 0 between 2 and 3 units while player 1 stays at
        // x 0. Once blocked, player 0 keeps z at -8 despite a held stick.
        Assert.InRange(player.position.x, 2f, 3f);
        Assert.Equal(0f, Play.Player(1).transform.position.x);

        Play.Player(0).Blocked = true;
        Play.Do("axis controller_0_leftStickY 1", "wait 0.5", "axis controller_0_leftStickY 0");
        Assert.Equal(-8f, player.position.z, 2);
    }

    [Fact]
    public void APlayerWhoHasItSignsTheGuestbookAndTheRowTurnsGreen()
    {
        Play.Round(9);
        Play.Calm();
        Play.Until(19, 16);
        var player = Play.Player(0);
        Play.WalkTo(0, Play.Find<Guestbook>().transform);
        Play.Press(0, "aButton");

        Assert.True(Completed(player, ObjectiveEnum.Guestbook));
        Assert.True(Play.InState(Play.Find<Guestbook>(), "Writing"));
        Play.Do("wait 0.02");
        Assert.Equal(new Color(0, 1, 0, 1), player.objectives.Single(o => o.completed).uiObjective.background.color);
    }

    [Fact]
    public void UsingCountsOnlyForAPlayerWhoHasTheObjectiveAndThePhoneOnlyWhileItRings()
    {
        // Seed 6: player 1 has the phone and the mid right painting, not the guestbook.
        Play.Round(6);
        Play.Calm();
        Play.Until(19, 16);
        var telephone = Play.Find<Telephone>();
        // Before 20:00 the phone does not ring, so A there completes nothing. The guestbook stays
        // Idle because player 1 lacks that objective.
        Play.WalkTo(1, telephone.transform);
        Play.Press(1, "aButton");
        Assert.False(Completed(Play.Player(1), ObjectiveEnum.Phone));
        Play.WalkTo(1, Play.Find<Guestbook>().transform);
        Play.Press(1, "aButton");
        Assert.True(Play.InState(Play.Find<Guestbook>(), "Idle"));

        Play.WalkTo(1, telephone.transform);
        // At 20:01 the phone rings. Answering completes the objective, shows the telephone sounds
        // and plays its speak group, and the sounds hide again within 5 seconds.
        Play.Until(20, 1);
        Play.Press(1, "aButton");
        Assert.True(Completed(Play.Player(1), ObjectiveEnum.Phone));
        Assert.True(telephone.telephoneSounds.activeSelf);
        Assert.True(Playing(telephone.telephoneSpeakGroup));
        Play.Do("wait 5");
        Assert.False(telephone.telephoneSounds.activeSelf);

        var painting = Play.Find<StealPainting>("StealPaintingMidRight");
        Play.WalkTo(0, painting.transform);
        // Player 0, who lacks the painting objective, cannot take the painting. Player 1 does,
        // which hides it.
        Play.Press(0, "aButton");
        Assert.True(painting.gameObject.activeSelf);
        Play.WalkTo(1, painting.transform);
        Play.Press(1, "aButton");
        Assert.False(painting.gameObject.activeSelf);
        Assert.True(Completed(Play.Player(1), ObjectiveEnum.StealPaintingMidRight));
    }

    [Fact]
    public void ABasicObjectivePlaysItsSoundAndNothingInReachDoesNothing()
    {
        Play.Round();
        Play.Calm();
        var piano = Play.Find<BasicObjective>();
        Play.WalkTo(0, piano.transform);
        Play.Press(0, "aButton");
        Assert.True(Playing(piano.audioGroup));

        // At the buffet nothing usable is in reach, so after a 1 second wait, A leaves the piano's
        // group silent.
        Play.WalkTo(0, Play.Find<SpecialSpot>("Buffet").transform);
        Play.Do("wait 1");
        Play.Press(0, "aButton");
        Assert.False(Playing(piano.audioGroup));
    }

    [Fact]
    public void YPoisonsTheNearestGuestsDrinkWithEffectAndSoundThenWaitsForTheCooldown()
    {
        Play.Round();
        Play.Calm();
        // Y poisons player 1's drink, shows one PoisonEffect and plays the poison sound. A second
        // Y about 2.5 seconds later adds no effect, while one about 3 seconds after the first adds
        // a second. The cooldown therefore ends between those times.
        Play.Press(0, "yButton");
        Assert.True(Play.Player(1).GetComponent<Drink>().m_drinkPoisened);
        Assert.Single(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "PoisonEffect(Clone)");
        Assert.True(Playing(Game.assets.poisonGroup));

        Play.Do("wait 2.5");
        Play.Press(0, "yButton");
        Assert.Single(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "PoisonEffect(Clone)");
        Play.Do("wait 0.5");
        Play.Press(0, "yButton");
        Assert.Equal(2, Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name == "PoisonEffect(Clone)"));
    }

    [Fact]
    public void APoisonedDrinkKillsThePlayerWhoGetsAGlassTheStickMovesWithinTheScreen()
    {
        Play.Round();
        Play.Calm();
        Play.Press(0, "yButton");
        // Drinking blocks player 1, who is dead with the Die animation 1.1 seconds later. The
        // magnifying glass then hangs under the main camera.
        Play.Press(1, "xButton");
        Assert.True(Play.Player(1).Blocked);
        Play.Do("wait 1.1");
        Assert.Equal(Player.PlayerState.Dead, Play.Player(1).CurrentPlayerState);
        Assert.True(Play.InState(Play.Player(1), "Die"));
        var glass = Play.Find<MagnifyingGlass>().transform;
        Assert.Same(Camera.main.transform, glass.parent);

        // Two seconds at full right move the glass about 2 units locally. Ten more seconds hold it
        // at the right edge of the view, viewport x 1.
        Play.Do("axis controller_1_leftStickX 1", "wait 2");
        Assert.InRange(glass.localPosition.x, 1.9f, 2.1f);
        Play.Do("wait 10", "axis controller_1_leftStickX 0");
        Assert.Equal(1f, Camera.main.WorldToViewportPoint(glass.position).x, 3);

        // Player 0's unpoisoned drink leaves it alive and unblocked.
        Play.Press(0, "xButton");
        Play.Do("wait 1.1");
        Assert.Equal(Player.PlayerState.Alive, Play.Player(0).CurrentPlayerState);
        Assert.False(Play.Player(0).Blocked);
    }

    [Fact]
    public void CheeringTheGuestToMeetFreezesThemUntilTheyAnswerAndXDrinksAfter()
    {
        // Seed 9: player 1 is to meet player 0.
        Play.Round(9);
        Play.Calm();
        Play.Until(19, 16);
        // B by player 1 completes its cheering objective and freezes player 0 as cheered by
        // another. Player 0 stays frozen until its own B, and after both drink neither is blocked
        // or cheered.
        Play.Press(1, "bButton");
        Assert.True(Completed(Play.Player(1), ObjectiveEnum.Cheering));
        Assert.True(Play.Player(0).Blocked && Play.Player(0).CheeredByOther);
        Play.Do("wait 2");
        Assert.True(Play.Player(1).Cheered);
        Assert.True(Play.Player(0).Blocked);

        Play.Press(0, "bButton");
        Play.Do("wait 1.1");
        Assert.True(Play.Player(0).Cheered);
        Play.Press(1, "xButton");
        Play.Press(0, "xButton");
        Play.Do("wait 1.1");
        Assert.All(Object.FindObjectsOfType<Player>(), p => Assert.False(p.Blocked || p.Cheered));
    }

    [Fact]
    public void ASoloCheerUnblocksAfterItsAnimationAndACheeredNpcCheersBackAndDrinks()
    {
        Play.Round();
        Play.Calm();
        Play.WalkTo(0, Play.Find<SpecialSpot>("Buffet").transform);
        // Cheering alone blocks the player for under 1.1 seconds and sets no Cheered flag.
        Play.Press(0, "bButton");
        Assert.True(Play.Player(0).Blocked);
        Play.Do("wait 1.1");
        Assert.False(Play.Player(0).Blocked);
        Assert.False(Play.Player(0).Cheered);

        var npc = Object.FindObjectsOfType<NpcScript>().First();
        Play.WalkTo(1, npc.transform);
        // Cheering an NPC whose drink player 1 poisoned suspends it. Within 4 seconds the player
        // is cheered and the NPC has drunk and died.
        Play.Press(1, "yButton");
        Assert.True(npc.GetComponent<Drink>().m_drinkPoisened);
        Play.Press(1, "bButton");
        Assert.Equal(NpcScript.NpcState.suspended, npc.npcState);
        Play.Do("wait 4");
        Assert.True(Play.Player(1).Cheered);
        Assert.Equal(NpcScript.NpcState.dead, npc.npcState);
        Assert.True(Play.InState(npc, "Die"));
    }
}
