using System;
using System.Collections.Generic;
using FlatRedBall;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Trashman.UI;

namespace Trashman
{
	/// <summary>
	/// Turns the keys and buttons bound to each TrashmanControl into held and pushed states. The
	/// devices are read once a frame in OnEnterFrame; OnExitFrame keeps that frame's states, so a
	/// control is pushed on the first frame it is down.
	/// </summary>
	public static class InputControlBinder
	{
		/// <summary>
		/// Filled by ControlOptionUI.ApplyControlMapping.
		/// </summary>
		public static Dictionary<TrashmanControl, List<GameInput>> Bindings = new Dictionary<TrashmanControl, List<GameInput>>();

		/// <summary>
		/// False while the game takes control away from the player: no control is held or pushed,
		/// save the finishing move's.
		/// </summary>
		public static bool Enabled = true;

		/// <summary>
		/// The control a finishing-move prompt waits for, None when no prompt shows.
		/// </summary>
		public static TrashmanControl CurrentFinishingMoveControl = TrashmanControl.None;

		internal static GamePadState Pad;

		static bool[] _down = new bool[32];
		static bool[] _lastDown = new bool[32];
		static float _vibrateTime;

		public static bool Xbox360GamePadConnected
		{
			get { return Pad.IsConnected; }
		}

		public static void OnEnterFrame()
		{
			Pad = GamePad.GetState(PlayerIndex.One);

			Array.Clear(_down, 0, _down.Length);
			foreach (KeyValuePair<TrashmanControl, List<GameInput>> binding in Bindings)
			{
				foreach (GameInput input in binding.Value)
				{
					if (input.IsDown())
						_down[(int)binding.Key] = true;
				}
			}

			if (_vibrateTime > 0)
			{
				_vibrateTime -= TimeManager.SecondDifference;
				if (_vibrateTime <= 0)
					GamePad.SetVibration(PlayerIndex.One, 0, 0);
			}
		}

		public static void OnExitFrame()
		{
			Array.Copy(_down, _lastDown, _down.Length);
		}

		public static bool KeyPushed(TrashmanControl control)
		{
			return Enabled && _down[(int)control] && !_lastDown[(int)control];
		}

		public static bool KeyHold(TrashmanControl control)
		{
			return Enabled && _down[(int)control];
		}

		public static bool FinishingMoveKeyPushed()
		{
			return CurrentFinishingMoveControl != TrashmanControl.None &&
				_down[(int)CurrentFinishingMoveControl] && !_lastDown[(int)CurrentFinishingMoveControl];
		}

		/// <summary>
		/// How far the right stick is pushed, 0 to 1.
		/// </summary>
		public static double RightStickMagnitude()
		{
			return Enabled ? Pad.ThumbSticks.Right.Length() : 0;
		}

		/// <summary>
		/// Shakes the game pad for the given seconds, unless vibration is turned off in the options.
		/// </summary>
		public static void Vibrate(float leftMotor, float rightMotor, float time)
		{
			if (GameSetting.Vibration && Pad.IsConnected)
			{
				GamePad.SetVibration(PlayerIndex.One, leftMotor, rightMotor);
				_vibrateTime = time;
			}
		}
	}
}
