public static class BattleScenes { public static void Register() { } }
