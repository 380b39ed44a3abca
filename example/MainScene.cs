// The scene "Main" (the menu), built in code with the objects its scripts reach.
static class MainScene
{
    public static void Build() { }
}
