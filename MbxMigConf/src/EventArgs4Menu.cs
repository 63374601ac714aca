/*
 * Event data holding one integer, set in the constructor and read-only outside the class.
 */
using System;

namespace MbxMigConf
{
    public class EventArgs4Menu : EventArgs
    {
        private int value;
        public int Value { get { return value;} private set { this.value = value; } }
        public EventArgs4Menu(int val)
        {
            Value = val;
        }
    }
}
