/*
 * Holds one localization row: a string key and its text content.
 */
namespace Game.Config
{
    public class LanguageInfo
    {
        public string index { get; set; }
        public string content { get; set; }
    }
}
