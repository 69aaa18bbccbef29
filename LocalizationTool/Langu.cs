/*
 * Holds one language's record, a position, an enum value and a shortcut string, all set by the
 * constructor and settable afterward.
 */
namespace LocalizationTool
{
    public class Langu
    {
        public Langu(
            int position_,
            int enumvalue_,
            string shortcut_
        )
        {
            this.position = position_;
            this.enumvalue = enumvalue_;
            this.shortcut = shortcut_;
        }

        public int position { get; set; }
        public int enumvalue { get; set; }
        public string shortcut { get; set; }
    }
}
