namespace GameStateManagement
{
    /// <summary>
    /// The player's choices from the main menu's customize page for this session: sounds, music
    /// and controller vibration, all on when the game starts.
    /// </summary>
    public class SessionCustomization
    {
        public bool gameSoundsEnabled = true;
        public bool gameMusicEnabled = true;
        public bool gameVibrationEnabled = true;
    }
}
