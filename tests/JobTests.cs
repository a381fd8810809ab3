/*
 * Plays each gameplay job of the example level end to end by feeding text commands to Play.Do and
 * comparing the strings that Level.Values reports afterwards, such as animal, x, frozen, scene,
 * dialog and music. Within one test, each Do call continues from where the previous one left the
 * level, so the later assertions depend on the earlier commands.
 */
using Xunit;
using static Play;

/// <summary>One test a job, through the example level.</summary>
public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for every Fact, so each test reopens the level before it starts.
    /// </summary>
    public JobTests() => Level.Open();

    [Fact]
    public void AnimalSwitch()
    {
        // Pressing 2 gives the Cat without an unlock. Unlocking index 2 then lets the right
        // shoulder cycle on to the Raccoon and adds its icon.
        Assert.Equal("Cat", Do("hold right 0.5", "press 2")["animal"]);
        var state = Do("send Animals UnlockSwitch 2", "press rb");
        Assert.Equal("Raccoon", state["animal"]);
        Assert.Equal("4.00", state["x"]);
        Assert.Equal("DogIcon,CatIcon,RaccoonIcon", state["icons"]);
    }

    [Fact]
    public void DigThrough()
    {
        var state = Do("hold right 2.5", "press up");
        // The dig is expected to end at x 60.00 with the player frozen, and the freeze must be
        // over within the next 0.3 s.
        Assert.Equal(("60.00", "yes"), (state["x"], state["frozen"]));
        Assert.Equal("no", Do("wait 0.3")["frozen"]);
    }

    [Fact]
    public void LevelExit()
    {
        // The Dog at the exit cannot leave, but the Cat (slot 2) at the same spot loads End.
        Assert.Equal("Level", Do("hold right 7.6", "press up")["scene"]);
        Assert.Equal("End", Do("press 2", "press up")["scene"]);
    }

    [Fact]
    public void Dialog()
    {
        // Dialog text is reported with its quotes. Switching to the Cat in range is expected to
        // replace the line.
        Assert.Equal("\"Something is buried past the door.\"", Do("hold right 0.6")["dialog"]);
        Assert.Equal("\"The way out is mine alone.\"", Do("press 2")["dialog"]);
        Assert.Equal("hidden", Do("hold left 1")["dialog"]);
        // Back in range, switching to the fourth slot after unlocking it is expected to hide the
        // dialog again.
        Assert.Equal("hidden", Do("hold right 1", "send Animals UnlockSwitch 3", "press 4")["dialog"]);
    }

    [Fact]
    public void EntryBarrier()
    {
        var state = Do("hold right 4");
        // Inside the water the Dog swims at 2.00. Three seconds further on it is expected out of
        // the water at 8.00.
        Assert.Equal(("yes", "2.00"), (state["swimming"], state["speed"]));
        state = Do("hold right 3");
        Assert.Equal(("no", "8.00"), (state["swimming"], state["speed"]));
    }

    [Fact]
    public void Door()
    {
        // The Raccoon (unlock 2, slot 3) opening the door is expected to be frozen at 16.00 with
        // the wall off and the door still closed while open reads 1.00.
        var state = Do("send Animals UnlockSwitch 2", "press 3", "hold right 1.9", "press up");
        Assert.Equal(("off", "16.00", "yes", "1.00", "closed"), (state["wall"], state["x"], state["frozen"], state["open"], state["door"]));
        // After 1.5 s the Raccoon is expected back at 15.20 and free, with the door open.
        state = Do("wait 1.5");
        Assert.Equal(("15.20", "no", "0.00", "open"), (state["x"], state["frozen"], state["open"], state["door"]));
        // Once only, even after leaving and coming back.
        Assert.Equal("no", Do("hold left 0.5", "hold right 0.5", "press up")["frozen"]);
    }

    [Fact]
    public void TrashDig()
    {
        var state = Do("send Animals UnlockSwitch 2", "press 3", "hold right 1.2", "press up");
        // Digging is expected to snap the Raccoon to x 10.00, freeze it, raise trash to 1.00 and
        // spawn one dust while the prize stays hidden.
        Assert.Equal(("10.00", "yes", "1.00", "1", "hidden"), (state["x"], state["frozen"], state["trash"], state["dust"], state["prize"]));
        // A press during the wait digs no second time.
        state = Do("wait 0.5", "press up", "wait 0.6");
        // The wait and the extra press together take 1.1 s, after which the prize shows and the
        // dust count is still 1.
        Assert.Equal(("no", "0.00", "shown", "1"), (state["frozen"], state["trash"], state["prize"], state["dust"]));
        // The bin is dug once only, also after leaving and coming back.
        state = Do("hold left 0.5", "hold right 0.5", "press up");
        // The press still puts the Raccoon at 10.00, but it neither freezes it nor adds dust.
        Assert.Equal(("10.00", "no", "1"), (state["x"], state["frozen"], state["dust"]));
    }

    [Fact]
    public void Music()
    {
        // Theme plays as soon as the level opens.
        Assert.Equal(("Theme", "yes"), (Level.Values()["music"], Level.Values()["playing"]));
        Assert.Equal("Chase", Do("send Music Next")["music"]);
        // Each track lasts 4 s, so 4.5 s after Next the Chase has ended and Finale follows.
        Assert.Equal("Finale", Do("wait 4.5")["music"]);
        // Next just before the end: the old track ending during the fade skips no track.
        Assert.Equal("Theme", Do("wait 3.1", "send Music Next", "wait 1")["music"]);
    }

    [Fact]
    public void SceneLoadingFromUI()
    {
        // The button handlers load scenes by name or by build index.
        Assert.Equal("End", Do("send SceneController LoadScenebyName End")["scene"]);
        // Index 0 rebuilds the Level scene, which starts again with the Dog.
        Assert.Equal(("Level", "Dog"), (Do("send SceneController LoadScenebyIndex 0")["scene"], Level.Values()["animal"]));
        // The stub SceneManager logs a name that is not in the build list and leaves nothing
        // pending, so the Level scene remains.
        var log = Log(() => Assert.Equal("Level", Do("send SceneController LoadScenebyName Nowhere")["scene"]));
        Assert.Contains("Nowhere", log);
    }

    [Fact]
    public void Scenery()
    {
        // The ranges leave room for scenery that moves or varies by frame timing.
        var state = Do("wait 1");
        Assert.True(Number(state["cloud"]) > 0.5f);
        Assert.InRange(Number(state["coin"]), 1.5f, 2.5f);
        Assert.InRange(Number(state["rock"]), 0f, 5f);
        Assert.Equal("2", state["vsync"]);
    }
}
