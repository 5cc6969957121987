namespace PorcupineCat;

public static class TranslationUtils
{
    /// <summary>
    /// Translates an oracle's line through the game's translator.
    /// </summary>
    public static string Translate(this OracleBehavior self, string text)
    {
        return self.oracle.room.game.rainWorld.inGameTranslator.Translate(text);
    }
}
