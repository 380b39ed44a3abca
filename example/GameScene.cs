// The scene "Game" (a round), built in code with the objects its scripts reach.
static class GameScene
{
    public static void Build() { }
}
