using Xunit;
public class SmokeTests : GameTest
{
    [Fact]
    public void Launches() { Launch(); Wait(1); }
}
