/*
 * Pairs a display text with a separate value string, and the list control shows Text through
 * ToString.
 */
namespace MbxMigConf
{
    public class ComboBoxItem
    {
        private string text = null;
        private string value = null;

        public string Text
        {
            set
            {
                text = value;
            }
            get
            {
                return text;
            }
        }

        public string Value
        {
            set
            {
                // The field needs this. because the setter's implicit parameter is also named
                // value.
                this.value = value;
            }
            get
            {
                return this.value;
            }
        }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
