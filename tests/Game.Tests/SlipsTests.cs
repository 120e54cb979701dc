using System.Linq;
using Xunit;

public class SlipsTests : Play
{
    [Fact]
    public void TapRightOfCentreBelowTheDiagonalPicksTheRightDoor()
    {
        FileHandler.SetInt("Mode", (int)GameModes.ENDLESS);
        Load("3DMainGame");
        Until(() => Find<TimerBar>().started);

        // Viewport (0.95, 0.8) less the centre is (0.45, 0.3): below y = x, above y = -x.
        Do("tap 1824 864");
        Assert.True(InputManager.Instance.DirectionSelected(Direction.RIGHT));
    }

    [Fact]
    public void DecompressKeysGivesBackTheKeysCompressed()
    {
        JSONHandler.CompressKeys("k", new[] { "a", "b", "c" });
        Assert.Equal(new object[] { "a", "b", "c" }, JSONHandler.DecompressKeys("k").ToArray());
        JSONHandler.CompressKeys("k", new string[0]);
        Assert.Empty(JSONHandler.DecompressKeys("k"));
    }

    [Fact]
    public void FirstAnswerIsReadAndSetAtIndexZero()
    {
        RoomData room = new RoomData("1", "r", "2 + 5 = ?", "15", "0");
        room.AddAnswer(new Answer("11", "1", "7", false));
        room.AddAnswer(new Answer("12", "1", "8", true));
        Assert.Equal("7", room.GetAnswer(0).text);
        room.SetCorrect(0);
        Assert.Equal(0, room.correct);
    }
}
