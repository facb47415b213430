/*
 * One line of build log text, with the type the panel shows it as.
 */
namespace Build.Laravel
{
    public class TextObject
    {
        public enum TypeEnum
        {
            Info,
            Warm,
            Success,
            Danger
        }

        public TypeEnum typeEnum;
        public string text;
    }
}
