/*
 * Checks the rules the job tests rest on: slot locks and out-of-range slots in the animal
 * switcher, gates ignoring a second Player-tagged character and animals of the wrong kind, zones
 * that disarm when left, the exit's AllowAnyType, and the entry barrier pushing an animal back.
 * Each test reopens the level, then combines Play.Do commands with direct edits to positions and
 * private fields.
 */
using System.Linq;
using Assets.GGJ2026.Scripts;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The rules and error paths that the jobs rest on.</summary>
public class RuleTests
{
    public RuleTests() => Level.Open();

    static Transform Player => GameObject.FindWithTag("Player").transform;

    [Fact]
    public void SwitchingSkipsLockedSlotsAndLogsASlotPastTheCharacters()
    {
        // Slot 3 is still locked, so the Dog stays.
        Assert.Equal("Dog", Do("press 3")["animal"]);
        var log = Log(() => Do("send Animals UnlockSwitch 9", "send Animals UnlockSwitch -1"));
        // Unlock indexes 9 and -1 are expected to be ignored silently, leaving only the first two
        // icons.
        Assert.Equal(("", "DogIcon,CatIcon"), (log, Level.Values()["icons"]));
        var switcher = GameObject.Find("Animals").GetComponent<AnimalSwitchManager>();
        // Trimming the characters to three puts slot 4 past the array, so the switch logs an error
        // and the Dog stays.
        Level.Set(switcher, "_instantiatedCharacters", ((Character[])Level.Get(switcher, "_instantiatedCharacters")).Take(3).ToArray());
        log = Log(() => Assert.Equal("Dog", Do("send Animals UnlockSwitch 3", "press 4")["animal"]));
        Assert.Contains("Error in SwitchToCharacter", log);
    }

    [Fact]
    public void GatesIgnoreAnotherAnimalAndAPlayerWithoutClass()
    {
        var stray = new GameObject("Stray") { tag = "Player" };
        stray.AddComponent<BoxCollider2D>();
        var strayCharacter = stray.AddComponent<Character>();
        Do("press 2");
        var cat = Player;
        foreach (var x in new[] { 10f, 15.2f, 20f })
        {
            cat.position = stray.transform.position = new Vector3(x, 0);
            var log = Log(() => Do("wait 0.1", "press up", "wait 0.5"));
            // At each spot, a press must log nothing, move neither body, freeze neither one and
            // leave the wall on.
            Assert.Equal(("", x, x, false, "no", "on"), (log, cat.position.x, stray.transform.position.x, strayCharacter.IsFrozen, Level.Values()["frozen"], Level.Values()["wall"]));
        }
    }

    [Theory]
    [InlineData("1", 20f)]
    [InlineData("3", 10f)]
    [InlineData("3", 15f)]
    [InlineData("2", 40f)]
    public void LeavingAZoneDisarmsIt(string slot, float x)
    {
        Do("send Animals UnlockSwitch 2", "press " + slot);
        Player.position = new Vector3(x, 0);
        Do("wait 0.1");
        Player.position = new Vector3(x + 3, 0);
        var state = Do("wait 0.1", "press up");
        // Arming a zone for 0.1 s and then stepping 3 units away must make the later press do
        // nothing, and the scene stays Level.
        Assert.Equal((x + 3, "no", "on", "Level"), (Player.position.x, state["frozen"], state["wall"], state["scene"]));
    }

    [Fact]
    public void ExitWithAllowAnyTypeOpensForAnyAnimal()
    {
        GameObject.Find("Exit").GetComponent<EndSceneTrigger>().AllowAnyType = true;
        // With AllowAnyType set, the Dog that the exit would otherwise refuse loads End.
        Assert.Equal("End", Do("hold right 7.6", "press up")["scene"]);
    }

    [Fact]
    public void EntryBarrierPutsAnotherAnimalBackOnItsSideWithItsSpeed()
    {
        var state = Do("press 2", "hold right 3.1");
        // The Cat is stopped and frozen at 23.00, and 0.6 s later it is free again.
        Assert.Equal(("23.00", "yes"), (state["x"], state["frozen"]));
        Assert.Equal("no", Do("wait 0.6")["frozen"]);
        // One second left at 8.00 takes it from 23.00 to 15.00.
        Assert.Equal(("15.00", "8.00"), (Do("hold left 1")["x"], Level.Values()["speed"]));
        Player.position = new Vector3(36, 0);
        // From 36, a second to the left at 8.00 would reach 28.00, but the barrier is expected to
        // hold it at 33.00.
        Assert.Equal("33.00", Do("hold left 1")["x"]);
    }
}
