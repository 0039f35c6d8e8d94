namespace Host
{
    public static class SupermarketScene
    {
        public static void Build(Options o) { }
    }
}
