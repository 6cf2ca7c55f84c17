// Stand-in for the XInput gamepad library (XInputDotNetPure): four pads held in memory, which the
// host connects, presses and steers; GetState returns a snapshot of one pad.
using System;

namespace XInputDotNetPure
{
    public enum PlayerIndex { One = 0, Two, Three, Four }

    public enum ButtonState { Pressed, Released }

    public enum GamePadDeadZone { None, Circular }

    public struct GamePadButtons
    {
        public ButtonState A, B, X, Y, Start, Back, LeftShoulder, RightShoulder;
    }

    public struct GamePadDPad
    {
        public ButtonState Up, Down, Left, Right;
    }

    public struct StickValue
    {
        public float X, Y;
    }

    public struct GamePadThumbSticks
    {
        public StickValue Left;
    }

    public struct GamePadState
    {
        public bool IsConnected;
        public GamePadButtons Buttons;
        public GamePadDPad DPad;
        public GamePadThumbSticks ThumbSticks;
    }

    public static class GamePad
    {
        // The left stick's dead zone, as a share of full deflection.
        const float LeftDeadZone = 0.24f;

        static GamePadState[] _pads = NewPads();
        static readonly float[,] _vibration = new float[4, 2];

        static GamePadState[] NewPads()
        {
            GamePadState[] pads = new GamePadState[4];
            for (int i = 0; i < 4; i++)
            {
                pads[i].Buttons = new GamePadButtons { A = ButtonState.Released, B = ButtonState.Released, X = ButtonState.Released, Y = ButtonState.Released, Start = ButtonState.Released, Back = ButtonState.Released, LeftShoulder = ButtonState.Released, RightShoulder = ButtonState.Released };
                pads[i].DPad = new GamePadDPad { Up = ButtonState.Released, Down = ButtonState.Released, Left = ButtonState.Released, Right = ButtonState.Released };
            }
            return pads;
        }

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return GetState(playerIndex, GamePadDeadZone.None);
        }

        public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZone)
        {
            GamePadState state = _pads[(int)playerIndex];
            if (!state.IsConnected)
            {
                return NewPads()[0];
            }
            StickValue left = state.ThumbSticks.Left;
            float magnitude = (float)Math.Sqrt(left.X * left.X + left.Y * left.Y);
            if (deadZone == GamePadDeadZone.Circular)
            {
                // Inside the circle the stick reads zero; outside, the rest of the range is
                // stretched back to 0..1.
                float scale = magnitude <= LeftDeadZone ? 0 : (Math.Min(magnitude, 1) - LeftDeadZone) / (1 - LeftDeadZone) / magnitude;
                state.ThumbSticks.Left = new StickValue { X = left.X * scale, Y = left.Y * scale };
            }
            return state;
        }

        /// <summary>
        /// Motor speeds are only stored, for Vibration to read back; the library passes them to the
        /// controller.
        /// </summary>
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            _vibration[(int)playerIndex, 0] = leftMotor;
            _vibration[(int)playerIndex, 1] = rightMotor;
        }

        // What the host uses to drive the pads and to show them.
        public static void Reset()
        {
            _pads = NewPads();
            Array.Clear(_vibration);
        }

        public static void Connect(int pad, bool connected)
        {
            _pads[pad].IsConnected = connected;
        }

        /// <summary>
        /// No counterpart in the library: the name must match a field of GamePadButtons, else of
        /// GamePadDPad, else it throws; each struct is boxed so reflection can write into it, then
        /// copied back to the pad.
        /// </summary>
        public static void SetButton(int pad, string button, bool pressed)
        {
            ButtonState value = pressed ? ButtonState.Pressed : ButtonState.Released;
            object buttons = _pads[pad].Buttons;
            object dPad = _pads[pad].DPad;
            System.Reflection.FieldInfo field = typeof(GamePadButtons).GetField(button);
            if (field != null)
            {
                field.SetValue(buttons, value);
                _pads[pad].Buttons = (GamePadButtons)buttons;
                return;
            }
            field = typeof(GamePadDPad).GetField(button) ?? throw new ArgumentException("no button " + button);
            field.SetValue(dPad, value);
            _pads[pad].DPad = (GamePadDPad)dPad;
        }

        public static void SetStick(int pad, float x, float y)
        {
            _pads[pad].ThumbSticks.Left = new StickValue { X = x, Y = y };
        }

        public static float Vibration(int pad, int motor)
        {
            return _vibration[pad, motor];
        }
    }
}
