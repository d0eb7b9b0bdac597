/*
 * Shared constants for scene names and timing: the Esc unlock delay, the pause before a scene
 * mover activates, and bounce durations used by the bounce helpers.
 */
namespace EngineObjects
{
    public static class EngineConfig
    {
        public static string mainScene = "Menu_Start";
        public const string mainSceneBase = "Menu_Start";
        public static readonly string mainSceneScript = "ButtonReactions_Menu_Start";

        public const float timeWaitingReturnBack = 0.075f;
        public const float timeWaitingStartGame = 0.25f;
        public const float timeWaitingUnlockEsc = 1.25f;

        public const float timeWaitingUnlockButton = 0.75f;
        public const float timeBounceSelectingContent = 0.35f;
        public const float timeBounceButton = 0.35f;

        public const int frameWaitingStartGame = 2;

        public const float volumeFinalSound = 0.5f;
    }
}
