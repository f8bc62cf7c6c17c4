// Stand-in for the WindowsInput library (InputSimulator sends key strokes to Windows): the
// stand-in sends nothing.
using System.Collections.Generic;
using WindowsInput.Native;

namespace WindowsInput.Native
{
    public enum VirtualKeyCode { CONTROL = 0x11, VK_O = 0x4F, LWIN = 0x5B }
}

namespace WindowsInput
{
    public class KeyboardSimulator
    {
        public KeyboardSimulator ModifiedKeyStroke(IEnumerable<VirtualKeyCode> modifierKeyCodes, VirtualKeyCode keyCode) => this;
    }

    public class InputSimulator
    {
        public KeyboardSimulator Keyboard { get; } = new KeyboardSimulator();
    }
}
