/*
 * Plays a native AnimateWindow transition that shows a hidden control or hides a visible one, then
 * flips its Visible flag to match. The effect picks a base flag, and the angle picks one of eight
 * directional flags, one per 45-degree step.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MbxMigConf
{
	public static class Util
	{
        [DllImport("user32.dll")]
        static extern bool AnimateWindow(IntPtr hwnd, int time, int flags);
		public enum Effect { Roll, Slide, Center, Blend }
        static readonly int[] _directional_flags = new int[] { 0x00001, 0x00005, 0x00004, 0x00006, 0x00002, 0x0000A, 0x00008, 0x00009 };
        static readonly int[] _effect_flags = new int[] { 0x00000, 0x40000, 0x00010, 0x80000 };
        public static void Animate(Control ctl, Effect effect, int msec, int angle)
        {
            int flags = _effect_flags[(int)effect];
            if (ctl.Visible)
            {
                angle += 180;
                flags |= 0x10000;
            }
            else
            {
                if (ctl.TopLevelControl == ctl) flags |= 0x20000;
                else if (effect == Effect.Blend)
                    throw new ArgumentException();
            }
            // For example, angle 90 gives index 2 (flag 0x00004), but a visible control first
            // turns it to 270, giving index 6 (flag 0x00008).
            flags |= _directional_flags[(angle % 360) / 45];
            if (!AnimateWindow(ctl.Handle, msec, flags))
                throw new Exception("Animation failed");
            ctl.Visible = !ctl.Visible;
        }
    }
}
