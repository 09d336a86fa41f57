public static class MainScene { public static void Build() {} public static void Shutdown() {} }
