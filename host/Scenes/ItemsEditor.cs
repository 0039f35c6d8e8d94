namespace Host
{
    public static class ItemsEditorScene
    {
        public static void Build(Options o) { }
    }
}
