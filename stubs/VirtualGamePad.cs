// Stand-in for the Xbox 360 controller, which these machines lack: an SDL virtual game controller
// that MonoGame's GamePad sees as a connected pad. Each frame it is set from the keyboard
// (Enter = Start, Escape = Back, A, B, X, Y, the arrow keys = D-pad, Space = right trigger fully
// down) and from Held, the buttons a test holds. A real controller keeps working beside it.
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace A_Killers_Dream
{
    public class VirtualGamePad : GameComponent
    {
        const string SDL = "libSDL2-2.0.so.0";
        const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 2, RightTriggerAxis = 5;

        [StructLayout(LayoutKind.Sequential)]
        struct SDL_JoystickGUID { public long Data1, Data2; }

        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)] static extern int SDL_JoystickDetachVirtual(int device_index);
        [DllImport(SDL)] static extern SDL_JoystickGUID SDL_JoystickGetDeviceGUID(int device_index);
        [DllImport(SDL)] static extern void SDL_JoystickGetGUIDString(SDL_JoystickGUID guid, byte[] pszGUID, int cbGUID);
        [DllImport(SDL)] static extern int SDL_GameControllerAddMapping(string mapping);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int device_index);
        [DllImport(SDL)] static extern void SDL_JoystickClose(IntPtr joystick);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        // Each key, the button it presses and that button's number in the mapping below.
        static readonly Keys[] keys = { Keys.A, Keys.B, Keys.X, Keys.Y, Keys.Escape, Keys.Enter, Keys.Up, Keys.Down, Keys.Left, Keys.Right };
        static readonly Buttons[] buttons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.Start, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };
        static readonly int[] sdl_buttons = { 0, 1, 2, 3, 4, 6, 11, 12, 13, 14 };

        /// <summary>Buttons held down beside the keyboard's; RightTrigger pulls the trigger fully.</summary>
        public Buttons Held;

        int device;
        IntPtr joystick;

        public VirtualGamePad(Game game) : base(game)
        {
            Attach();
        }

        /// <summary>Plugs the controller in.</summary>
        public void Attach()
        {
            device = SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, 15, 0);
            byte[] guid = new byte[33];
            SDL_JoystickGetGUIDString(SDL_JoystickGetDeviceGUID(device), guid, guid.Length);
            SDL_GameControllerAddMapping(Encoding.ASCII.GetString(guid, 0, 32) + ",Virtual,a:b0,b:b1,x:b2,y:b3,back:b4,guide:b5,start:b6,leftstick:b7,rightstick:b8,leftshoulder:b9,rightshoulder:b10,dpup:b11,dpdown:b12,dpleft:b13,dpright:b14,leftx:a0,lefty:a1,rightx:a2,righty:a3,lefttrigger:a4,righttrigger:a5,");
            joystick = SDL_JoystickOpen(device);
        }

        /// <summary>Pulls the controller out.</summary>
        public void Detach()
        {
            SDL_JoystickClose(joystick);
            joystick = IntPtr.Zero;
            SDL_JoystickDetachVirtual(device);
        }

        public override void Update(GameTime gameTime)
        {
            if (joystick == IntPtr.Zero) return;
            KeyboardState keyboard = Keyboard.GetState();
            for (int a = 0; a < keys.Length; a++)
                SDL_JoystickSetVirtualButton(joystick, sdl_buttons[a], (byte)(keyboard.IsKeyDown(keys[a]) || (Held & buttons[a]) != 0 ? 1 : 0));
            bool trigger = keyboard.IsKeyDown(Keys.Space) || (Held & Buttons.RightTrigger) != 0;
            SDL_JoystickSetVirtualAxis(joystick, RightTriggerAxis, trigger ? short.MaxValue : short.MinValue);
        }
    }
}
