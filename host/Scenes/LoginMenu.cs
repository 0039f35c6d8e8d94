namespace Host
{
    public static class LoginMenuScene
    {
        public static void Build(Options o) { }
    }
}
