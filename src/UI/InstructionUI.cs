/*
 * Shows in-game tutorial prompts as a panel fixed to the active camera, working through a queue of
 * InstructionData in which element 0 is the entry on screen. Show and ShowSequence fill that queue
 * and call ShowNext, which sets up the panel, text, highlight sprites, navigator and controller
 * rigs from the head entry. Hide undoes that setup, drops the head, and either shows the next
 * entry or resumes the game. OnRegister must run before any Show, because it creates the panel,
 * overlay, portrait and key text that ShowNext and Hide use. Update runs each frame to check for
 * completion, make the highlights blink and advance the rig animations.
 */
using System;
using System.Collections.Generic;

using FlatRedBall;
using FlatRedBall.Input;
using FlatRedBall.IO;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Animation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Trashman.Character;
using X10.FRB;
using X10.Trashman.AssetLoader.Content.GUI.CTL;
using X10.Trashman.AssetLoader.Content.GUI.HUD;
using FlatRedBall.Audio;

namespace Trashman.UI
{
	/// <summary>
	/// Used as a single shared object through GetInstance, and driven as a process through the
	/// OnRegister, OnPause, OnResume, OnRemove and Update callbacks.
	/// </summary>
	public class InstructionUI : IProcessable
	{
		#region common
		/// <summary>
		/// Set by OnRegister and changed by OnPause, OnResume and OnRemove; read back through the
		/// two properties below.
		/// </summary>
		int _processID;      ProcessStatus _status;
		public int ProcessID		{ get { return _processID; } }
		public ProcessStatus Status { get { return _status; } }

		/// <summary>
		/// These three sprites are created in OnRegister, not in the constructor, so they are null
		/// until the object is registered.
		/// </summary>
		FlatRedBall.Sprite _panel;
		FlatRedBall.Sprite _valkyl;
		FlatRedBall.Sprite _dark;

		/// <summary>
		/// Both sprites are attached to the panel and shown only when the head entry's ShowPush is
		/// set.
		/// </summary>
		FlatRedBall.Sprite _push;    // push dه•چ
		FlatRedBall.Sprite _pushBase; // base

		/// <summary>
		/// The rigs are parsed in the constructor but added to the SpriteManager only in
		/// OnRegister.
		/// </summary>
		SpriteRig _joy;      // joy مپ®مƒ— مƒ­مƒ³مƒ—مƒˆ
		SpriteRig _mouse;    // mouse مپ®مƒ— مƒ­مƒ³مƒ—مƒˆ
		SpriteRig _keyBoard; // keyBoard مپ®مƒ— مƒ­مƒ³مƒ—مƒˆ
		
		/// <summary>
		/// Holds the rig button sprites that pulse in Update. It is cleared at each ShowNext and
		/// its sprites are reset to ColorOperation.None in Hide.
		/// </summary>
		FlatRedBall.SpriteList _inputButton; // مƒ™مƒپمƒ¥مƒ³è‰²رپمپ«مپ™م‚‹مƒœم‚؟مƒ³

		/// <summary>
		/// _description is built in the constructor, while _key is created in OnRegister and
		/// attached to the keyboard rig root.
		/// </summary>
		Text _description;	// description مپ®مپںم‚پمپ®مƒ†م‚­م‚¹مƒˆمƒ‰مƒ­مƒ¼م‚°م‚¢مƒƒمƒ—ç”¨مƒ†م‚­م‚¹مƒˆ
		Text _key;					// keyboard مپ®مپ¨مپچمپ®و–‡ه­—è،¨ç¤؛

		static InstructionUI _instance;
		#endregion

		#region property
		//--------------------------
		// Flag 
		//--------------------------
		bool _showing;
		/// <summary>
		/// True from ShowNext until Hide, and Update does almost all of its work only while it is
		/// set.
		/// </summary>
		public bool Showing
		{
			get { return _showing; }
		}

		/// <summary>
		/// Together these make a triangle wave between 0 and 1. ShowNext and OnResume reset it to 1
		/// and falling.
		/// </summary>
		bool _alphaIncrease;
		float _alpha;

		#endregion

		#region members

		/// <summary>
		/// Loads the rigs, the push animation and the base texture into the "PlayScreen" content
		/// manager. Nothing is added to a manager here; OnRegister does that.
		/// </summary>
		public InstructionUI()
		{
			//----------------------
			//  Text
			//----------------------
			_description = new Text(GameSetting.SpeechFont);

			//----------------------
			// Rig
			//----------------------
			_joy = new SpriteINS_controller().ParseSpriteRig("PlayScreen"); // joy
			_mouse = new SpriteINS_mouse().ParseSpriteRig("PlayScreen"); // mouse
			_keyBoard = new SpriteINS_keyboard().ParseSpriteRig("PlayScreen"); // keyboard

			//----------------------
			// Sprite
			//----------------------
			_inputButton = new FlatRedBall.SpriteList();

			// Push
			_push = new Sprite();
			_push.AnimationChains = new AnimationREC_scroll().GetAnimationChainList("PlayScreen");
			_push.Animate = true;
			_push.ScaleX = 0.8f;
			_push.ScaleY = 1f;

			
			// PushBase
			_pushBase = new Sprite();
			_pushBase.Texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/HUD/dia_push", "PlayScreen");
			_pushBase.ScaleX = 1f;
			_pushBase.ScaleY = 0.6f;
		}

		/// <summary>
		/// Builds the instance on the first call and returns the same object on later calls until
		/// DeleteInstance clears it.
		/// </summary>
		public static InstructionUI GetInstance()
		{
			if (_instance == null)
			{
				_instance = new InstructionUI();
			}

			return _instance;
		}

		/// <summary>
		/// Only drops the static reference. Sprites and rigs are removed by OnRemove, and the next
		/// GetInstance builds a new object that must be registered again.
		/// </summary>
		public static void DeleteInstance()
		{
			_instance = null;
		}

		/// <summary>
		/// Appends one entry, creating the list if needed. ShowNext always shows index 0, so if
		/// entries are already queued, the earlier head stays the one on screen.
		/// </summary>
		public void Show(InstructionData instructionData)
		{
			AudioManager.PlaySound("remind");

			if (_instructionSequence == null)
			{
				_instructionSequence = new List<InstructionData>();
			}

			_instructionSequence.Add(instructionData);

			ShowNext();
		}

		/// <summary>
		/// ShowSequence keeps the caller's list object itself, so each RemoveAt(0) in Hide also
		/// shrinks that list.
		/// </summary>
		List<InstructionData> _instructionSequence;
		public void ShowSequence(List<InstructionData> instructionSequence)
		{
			AudioManager.PlaySound("remind");

			_instructionSequence = instructionSequence;

			ShowNext();
		}

		/// <summary>
		/// Reads only _instructionSequence[0], so it needs a non-empty queue and a prior
		/// OnRegister.
		/// </summary>
		void ShowNext()
		{
			_showing = true;
			_panel.Visible = true;

			_description.Visible = true;
			_valkyl.Visible = _instructionSequence[0].ShowValkyl;

			_panel.RelativePosition = _instructionSequence[0].Position;

			_description.DisplayText = _instructionSequence[0].Description;

			_dark.Visible = _instructionSequence[0].DimScreen;

			// The navigator is attached to the panel so it follows the panel's position, and it
			// goes on the top layer; Hide removes it.
			if (_instructionSequence[0].Navigator != null)
			{
				_instructionSequence[0].Navigator.Visible = true;
				_instructionSequence[0].Navigator.AttachTo(_panel, false);
				SpriteManager.AddToLayer(_instructionSequence[0].Navigator, SpriteManager.TopLayer);
			}

			// HilightSpriteList is iterated without a null check, so every entry needs a list,
			// even an empty one.
			foreach (Sprite sprite in _instructionSequence[0].HilightSpriteList)
			{
				sprite.BlendOperation = BlendOperation.Add;
				SpriteManager.AddToLayer(sprite, SpriteManager.TopLayer);
			}

			
			if (_instructionSequence[0].ShowControl)
			{
				// ----------------------
				// SetInput
				// ----------------------
				{
					// Cleared first so buttons from the previous entry are not tinted again in
					// Update.
					_inputButton.Clear();

					// joy
					_joy.Visible = true;
					// The rig's body is shown while its root sprite stays hidden.
					_joy.Root.Visible = false;
					// Update switches to the entry's JoyChain pose once "in" has just cycled.
					// JoyChain therefore names the pose played after the intro, and it also
					// selects the buttons below.
					_joy.SetPose("in");
					_joy.Cycle = true;

					// Button
					string poseName = _instructionSequence[0].JoyChain;
					// Each name picks the button sprites to highlight; a name that matches no case
					// adds none.
					switch (poseName)
					{
						case "fire":
							_inputButton.Add(_joy.BodySprites.FindByName("ins_L_analog_b"));
							_inputButton.Add(_joy.BodySprites.FindByName("ins_button_1_b"));
							_inputButton.Add(_joy.BodySprites.FindByName("ins_R_analog_b"));
							break;

						case "roll":
							_inputButton.Add(_joy.BodySprites.FindByName("ins_L_analog_b"));
							_inputButton.Add(_joy.BodySprites.FindByName("ins_button_4_b"));
							break;

						case "jump":
							_inputButton.Add(_joy.BodySprites.FindByName("ins_button_4_b"));
							break;

						case "repairkit":
							_inputButton.Add(_joy.BodySprites.FindByName("ins_button_2_b"));
							break;

						case "recycle":
							_inputButton.Add(_joy.BodySprites.FindByName("ins_select_button_b"));
							break;

						//=======================
						case "瓦尔雨\0\0\0":
							_inputButton.Add(_joy.BodySprites.FindByName("ins_lt_button_b"));
							break;

						case "grenade":
							_inputButton.Add(_joy.BodySprites.FindByName("ins_rt_button_b"));
							break;

						case "switch_grenade":
							_inputButton.Add(_joy.BodySprites.FindByName("ins_button_3_b"));
							break;

						case "cycle_weapon":
							_inputButton.Add(_joy.BodySprites.FindByName("ins_rb_button_b"));
							break;
					}

					//-------------------
					// Keyboard or mouse
					//-------------------
					if (_instructionSequence[0].MouseKeyboardInput is KeyboardButtonInput)
					{
						_keyBoard.Visible = true;
						_keyBoard.Root.Visible = false;
						_key.Visible = true;

						string key;
						// IsSpecialKey also outputs the key label. Special keys use the "l" pose
						// and 0.7 text, others use "s" and 1. Spacing follows the scale.
						bool special = ((KeyboardButtonInput)_instructionSequence[0].MouseKeyboardInput).IsSpecialKey(out key);

						_keyBoard.SetPose(special ? "l" : "s");

						_key.Scale = special ? 0.7f : 1f;
						_key.Spacing = _key.Scale;

						_key.DisplayText = key.ToLower();

						// The rig moves further left when the portrait is shown: -28 versus -21
						// for the keyboard, and -44 versus -34 for the mouse below.
						if (_instructionSequence[0].ShowValkyl)
						{
							_keyBoard.Root.RelativeX = -28f;
						}
						else
						{
							_keyBoard.Root.RelativeX = -21f;
						}
					}
					else
					{
						_mouse.Visible = true;
						_mouse.Root.Visible = false;

						string btn = _instructionSequence[0].MouseKeyboardInput.GetName();

						// Only "LeftButton" and "RightButton" have their own sprite and pose; any
						// other name falls to the middle button and the "MiddleButton" pose.
						switch (btn)
						{
							case "LeftButton":
								_inputButton.Add(_mouse.BodySprites.FindByName("L_button_b"));
								_mouse.SetPose(btn);
								break;

							case "RightButton":
								_inputButton.Add(_mouse.BodySprites.FindByName("R_button_b"));
								_mouse.SetPose(btn);
								break;

							default:
								_inputButton.Add(_mouse.BodySprites.FindByName("Middle_button_b"));
								_mouse.SetPose("MiddleButton");
								break;
						}

						if (_instructionSequence[0].ShowValkyl)
						{
							_mouse.Root.RelativeX = -44f;
						}
						else
						{
							_mouse.Root.RelativeX = -34f;
						}
					}

					//-----------------------------------
					// FurtherInputRig.
					//-----------------------------------
					if (_instructionSequence[0].FurtherInputRig != null)
					{
						_instructionSequence[0].FurtherInputRig.Visible = true;
						_instructionSequence[0].FurtherInputRig.Root.Visible = false;

						_instructionSequence[0].FurtherInputRig.Root.AttachTo(_panel, false);
					}

					// hilight
					foreach (Sprite sprite in _inputButton)
					{
						// Modulate makes the Red, Green and Blue values set in Update tint these
						// sprites.
						sprite.ColorOperation = ColorOperation.Modulate;
					}
				}
			}
			else
			{
				_joy.Visible = false;
			}
			_push.Visible = _instructionSequence[0].ShowPush;
			_pushBase.Visible = _instructionSequence[0].ShowPush;

			_alpha = 1f;
			_alphaIncrease = false;

			// The pause is requested only if the game is not already paused. The callback then
			// sets GameSetting.ShowInstruction.
			if (_instructionSequence[0].PauseGame && !ProcessManager.Paused)
			{
				ProcessManager.Pause(new EventHandler(SetPause));
			}
		}

		private void SetPause(object sender, EventArgs e)
		{
			GameSetting.ShowInstruction = true;
		}


		//--------------------------
		//  Finish instruction
		//--------------------------
		public void Hide()
		{
			//----------------
			// invisible
			//----------------
			_panel.Visible = false;
			_description.Visible = false;
			_valkyl.Visible = false;
			_dark.Visible = false;

			// The joystick plays "out" and is hidden by Update once that chain cycles, which
			// happens even while nothing is showing.
			_joy.SetPose("out");
			_joy.Cycle = false;
			_keyBoard.Visible = false;
			_mouse.Visible = false;
			_mouse.SetPose("base");
			_key.Visible = false;
			
			if (_instructionSequence[0].FurtherInputRig != null)
			{
				_instructionSequence[0].FurtherInputRig.Destroy();
			}

			foreach (Sprite sprite in _instructionSequence[0].HilightSpriteList)
			{
				sprite.BlendOperation = BlendOperation.Regular;
				sprite.Alpha = 1f;

				// Highlight sprites go back to regular blending and full alpha before leaving the
				// top layer.
				SpriteManager.TopLayer.Remove(sprite);
			}

			foreach (Sprite sprite in _inputButton)
			{
				sprite.ColorOperation = ColorOperation.None;
			}
			
			if (_instructionSequence[0].Navigator != null)
			{
				SpriteManager.RemoveSprite(_instructionSequence[0].Navigator);
			}

			_push.Visible = false;
			_pushBase.Visible = false;

			//----------------------
			// Flag
			//----------------------
			_showing = false;

			// Starts as "the finished entry paused the game." With a follower, it resumes only if
			// the follower does not pause: for example, true & !false gives true, and true & !true
			// gives false. With no follower, the value is replaced by the menu and player-state
			// check, whatever the finished entry's PauseGame was.
			bool wasResumed = _instructionSequence[0].PauseGame;

			_instructionSequence.RemoveAt(0);

			if (_instructionSequence != null && _instructionSequence.Count > 0)
			{
				// The game is still paused here, so ShowNext's own Pause call is skipped and the
				// pause simply carries over to the next entry.
				ShowNext();
				wasResumed &= !_instructionSequence[0].PauseGame;
			}
			else
			{
			  wasResumed = !GameSetting.ShowRecycleMenu && !GameSetting.CurrentPlayer.FSM.CurrentState.Equals(State_Valkyl.GetInstance());
			}

			if (wasResumed)
			{
				// The flag is cleared before Resume.
				GameSetting.ShowInstruction = false;

				ProcessManager.Resume();
			}
		}


		//--------------------------
		// ProcessManager method
		//--------------------------
		public void OnRegister(int processID)
		{
			_processID = processID;
			_status = ProcessStatus.Running;

			//----------------
			// Sprite
			//----------------
			_panel = SpriteManager.AddSprite(@"Content/GUI/HUD/ins_txt_area");
			_panel.AttachTo(GameSetting.ActiveCamera, false);
			_panel.ScaleX = 17f;
			_panel.ScaleY = 6.28125f;
			_panel.RelativePosition.X = 0f;
			_panel.RelativePosition.Y = 10f;
			_panel.RelativePosition.Z = -70f;
			_panel.Visible = false;

			SpriteManager.AddToLayer(_panel, SpriteManager.TopLayer);
			
			// The dimming overlay is scaled 80 by 45 on the top layer and shown only when the
			// entry's DimScreen is set.
			_dark = SpriteManager.AddSprite(GameSetting.Black50, SpriteManager.TopLayer);
			_dark.AttachTo(GameSetting.ActiveCamera, false);
			_dark.RelativePosition = new Vector3(0f, 0f, -75f);
			_dark.ScaleX = 80f;
			_dark.ScaleY = 45f;
			_dark.Visible = false;

			_valkyl = SpriteManager.AddSprite(@"Content/GUI/HUD/ins_valkyl");
			_valkyl.AttachTo(_panel, false);
			_valkyl.ScaleX = 8.40625f;
			_valkyl.ScaleY = 7.03125f;
			_valkyl.RelativePosition.X = -14.5f;
			_valkyl.RelativePosition.Y = 1.18f;
			_valkyl.RelativePosition.Z = 0f;
			_valkyl.Visible = false;

			SpriteManager.AddToLayer(_valkyl, SpriteManager.TopLayer);

			// The description is centred on the panel, and RelativeZ 0.01 offsets it slightly from
			// the panel plane.
			TextManager.AddText(_description);
			_description.AttachTo(_panel, false);
			_description.HorizontalAlignment = HorizontalAlignment.Center;
			_description.VerticalAlignment = VerticalAlignment.Center;
			_description.Scale = 0.8f;
			_description.Spacing = 0.8f;
			_description.ColorOperation = ColorOperation.SourceAlpha;
			_description.NewLineDistance = 1.6f;
			_description.RelativeZ = 0.01f;
			_description.Visible = false;

			TextManager.AddToLayer(_description, SpriteManager.TopLayer);

			//InstructionButtonController
			SpriteManager.AddSpriteRig(_joy);
			_joy.Root.AttachTo(_panel, false);
			_joy.Root.RelativePosition.X = 24f;
			_joy.Root.RelativePosition.Y = -0.8f;
			_joy.Root.RelativePosition.Z = 7f;
			_joy.Visible = false;

			SpriteManager.AddToLayer(_joy.BodySprites, SpriteManager.TopLayer);

			// Push Sprite
			SpriteManager.AddToLayer(_push, SpriteManager.TopLayer);
			_push.AttachTo(_panel, false);
			_push.RelativePosition = new Vector3(13f, -1.9f, 0.1f);
			// The push animation starts at chain 0, frame 0, and the sprite is turned by pi
			// radians.
			_push.CurrentChainIndex = 0;
			_push.CurrentFrameIndex = 0;
			_push.SetAnimationChain(_push.AnimationChains[0]);
			_push.Visible = false;
			_push.RelativeRotationZ = (float)Math.PI;

			SpriteManager.AddToLayer(_pushBase, SpriteManager.TopLayer);
			_pushBase.AttachTo(_panel, false);
			_pushBase.RelativePosition = new Vector3(13f, -2.8f, 0.1f);
			_pushBase.Visible = false;

			// MouseButtonController
			SpriteManager.AddSpriteRig(_mouse);
			_mouse.Root.AttachTo(_panel, false);
			_mouse.Root.RelativePosition.X = -36f;
			_mouse.Root.RelativePosition.Y = 6f;
			_mouse.Root.RelativePosition.Z = -46;
			_mouse.Visible = false;

			SpriteManager.AddToLayer(_mouse.BodySprites, SpriteManager.TopLayer);

			// KekboardButtonController
			SpriteManager.AddSpriteRig(_keyBoard);
			_keyBoard.Root.AttachTo(_panel, false);
			_keyBoard.Root.RelativePosition.X = -22.5f;
			_keyBoard.Root.RelativePosition.Y = 0f;
			_keyBoard.Root.RelativePosition.Z = 0f;
			_keyBoard.Visible = false;

			SpriteManager.AddToLayer(_keyBoard.BodySprites, SpriteManager.TopLayer);

			// Attached to the keyboard rig root so the key label follows the rig's X offsets set
			// in ShowNext.
			_key = TextManager.AddText("", GameSetting.CaptionFont);
			_key.AttachTo(_keyBoard.Root, false);
			_key.HorizontalAlignment = HorizontalAlignment.Center;
			_key.Scale = 1f;
			_key.Spacing = 1f;
			_key.ColorOperation = ColorOperation.SourceAlpha;
			_key.RelativeZ = 0.01f;
			TextManager.AddToLayer(_key, SpriteManager.TopLayer);
			
			_key.Visible = false;

			_showing = false;
		}

		/// <summary>
		/// When an entry that does not pause the game is showing and something else pauses the
		/// game, its visuals are hidden. Entries with PauseGame set stay visible, because they
		/// caused the pause. The overlay is left as it is.
		/// </summary>
		public void OnPause()
		{
			_status = ProcessStatus.Inactive;

			if (_showing && !_instructionSequence[0].PauseGame)
			{
				_panel.Visible = false;
				_description.Visible = false;
				_valkyl.Visible = false;
				_joy.Visible = false;
				_keyBoard.Visible = false;
				_mouse.Visible = false;
				_key.Visible = false;

				if (_instructionSequence[0].FurtherInputRig != null)
				{
					_instructionSequence[0].FurtherInputRig.Visible = false;
				}

				_push.Visible = false;
				_pushBase.Visible = false;

				foreach (Sprite sprite in _instructionSequence[0].HilightSpriteList)
				{
					sprite.BlendOperation = BlendOperation.Regular;
					sprite.Alpha = 1f;
				}
				
				if (_instructionSequence[0].Navigator != null)
				{
					_instructionSequence[0].Navigator.Visible = false;
				}
			}
		}

		/// <summary>
		/// Mirrors OnPause for entries without PauseGame, restoring visibility from the entry's
		/// flags and restarting the blink at full alpha.
		/// </summary>
		public void OnResume()
		{
			_status = ProcessStatus.Running;

			if (_showing && !_instructionSequence[0].PauseGame)
			{
				_panel.Visible = true;
				_description.Visible = true;
				_valkyl.Visible = _instructionSequence[0].ShowValkyl;

				
					if (_instructionSequence[0].ShowControl)
					{
						_joy.Visible = true;
						_joy.Root.Visible = false;

						if (_instructionSequence[0].MouseKeyboardInput is KeyboardButtonInput)
						{
							_keyBoard.Visible = true;
							_keyBoard.Root.Visible = false;
							_key.Visible = true;
						}
						else
						{
							_mouse.Visible = true;
							_mouse.Root.Visible = false;
						}

						if (_instructionSequence[0].FurtherInputRig != null)
						{
							_instructionSequence[0].FurtherInputRig.Visible = true;
							_instructionSequence[0].FurtherInputRig.Root.Visible = false;
						}
					}
				

				_push.Visible = _instructionSequence[0].ShowPush;
				_pushBase.Visible = _instructionSequence[0].ShowPush;

				foreach (Sprite sprite in _instructionSequence[0].HilightSpriteList)
				{
					sprite.BlendOperation = BlendOperation.Add;
					sprite.Alpha = 1f;
				}

				if (_instructionSequence[0].Navigator != null)
				{
					_instructionSequence[0].Navigator.Visible = true;
				}

				_alpha = 1f;
				_alphaIncrease = false;
			}
		}

		/// <summary>
		/// Also removes the navigators and destroys the extra rigs of every entry still queued, not
		/// only the head.
		/// </summary>
		public void OnRemove()
		{
			_status = ProcessStatus.Destroyed;

			SpriteManager.RemoveSprite(_panel);
			SpriteManager.RemoveSprite(_valkyl);
			SpriteManager.RemoveSprite(_dark);
			TextManager.RemoveText(_description);

			if (_instructionSequence != null)
			{
				foreach (InstructionData data in _instructionSequence)
				{
					if (data.Navigator != null)
					{
						SpriteManager.RemoveSprite(data.Navigator);
					}
				
					if (data.FurtherInputRig != null)
					{
						data.FurtherInputRig.Destroy();
					}
				}
			}

			SpriteManager.RemoveSprite(_push);
			SpriteManager.RemoveSprite(_pushBase);
			_joy.Destroy();
			_keyBoard.Destroy();
			_mouse.Destroy();
			TextManager.RemoveText(_key);
		}

		/// <summary>
		/// While showing, this method finishes the joystick intro, checks the completion rule,
		/// updates the blink, and applies alpha and tint. It returns right after Hide, because the
		/// head may have changed or the queue may now be empty.
		/// </summary>
		public void Update()
		{
			if (_showing)
			{
				// Once "in" has just cycled, the entry's own JoyChain pose takes over.
				if (_joy.CurrentChain != null &&
				    _joy.CurrentChain.Name == "in" &&
				    _joy.JustCycled)
				{
					_joy.SetPose(_instructionSequence[0].JoyChain);
				}
				else if (_joy.CurrentChain != null &&
				  _joy.CurrentChain.Name == "out" &&
				  _joy.JustCycled)
				{
					_joy.SetPose("base");
					_joy.Visible = false;
				}
				
				// Entries either wait for Ok or MouseOk, or poll their CompleteCondition delegate,
				// which must then be set.
				if (_instructionSequence[0].PushOkToPass)
				{
					if (InputControlBinder.KeyPushed(TrashmanControl.Ok) ||
					    InputControlBinder.KeyPushed(TrashmanControl.MouseOk))
					{
						AudioManager.PlaySound("ok");
						Hide();
						return;
					}
				}
				else
				{
					if (_instructionSequence[0].CompleteCondition())
					{
						Hide();
						return;
					}
				}
				
				// blink hilight
				if (!ProcessManager.Paused || _instructionSequence[0].PauseGame)
				{
					if (_alphaIncrease)
					{
						_alpha += TimeManager.SecondDifference*2f;
						if (_alpha >= 1f)
						{
							_alpha = 1f;
							_alphaIncrease = false;
						}
					}
					else
					{
						_alpha -= TimeManager.SecondDifference*2f;
						if (_alpha <= 0f)
						{
							_alpha = 0f;
							_alphaIncrease = true;
						}
					}
				}

				_instructionSequence[0].HilightSpriteList.Alpha = _alpha;

				if (_instructionSequence[0].Navigator != null)
				{
					_instructionSequence[0].Navigator.Alpha = _alpha;
				}

				//-------------------------------------
				// InputController . Alpha
				//-------------------------------------
				if (_instructionSequence[0].ShowControl)
				{
					// Maps alpha 0..1 to a tint of 0.4..1.0: alpha 1 gives (255+170)*0.6/255 =
					// 1.0, and alpha 0 gives 170*0.6/255 = 0.4.
					float a = (_alpha * 255f + 170f) * 0.6f / 255f;

					foreach (Sprite sprite in _inputButton)
					{
						sprite.Red = a;
						sprite.Green = a;
						sprite.Blue = a;
					}
				}

				//-------------------------------------
				// FurtherInputRig
				//-------------------------------------
				if (_instructionSequence[0].FurtherInputRig != null)
				{
					_instructionSequence[0].FurtherInputRig.Manage();
				}
			}
			else
			{
				if (_joy.CurrentChain != null &&
				    _joy.CurrentChain.Name == "out" &&
				    _joy.JustCycled)
				{
					_joy.SetPose("base");
					_joy.Visible = false;
				}
			}

			// Advances both rig animations every frame, whether or not an entry is shown.
			_joy.Manage();
			_mouse.Manage();
		}

		/// <summary>
		/// Running the full Update while paused lets entries with PauseGame still take input and
		/// complete.
		/// </summary>
		public void PausedUpdate()
		{
			Update();
		}

		#endregion

	}

	/// <summary>
	/// Describes one tutorial step. InstructionUI reads these fields at show, pause, resume, update
	/// and hide time.
	/// </summary>
	public class InstructionData
	{
		public string Description;
		
		/// <summary>
		/// Copied to the panel's RelativePosition in ShowNext. The default equals the panel's
		/// position set in OnRegister.
		/// </summary>
		public Vector3 Position = new Vector3(0f, 10f, -70f);

		/// <summary>
		/// Name of pose of Rig "Instruction_Controller"
		/// </summary>
		public string JoyChain;

		/// <summary>
		/// A KeyboardButtonInput selects the keyboard rig, and any other value selects the mouse
		/// rig by its GetName result.
		/// </summary>
		public GameInput MouseKeyboardInput;

		/// <summary>
		/// Input controller other than mouse / keyboard / joystick rig
		/// </summary>
		public SpriteRig FurtherInputRig;

		/// <summary>
		/// ه®›è«¸مپ®نڈ‰هچ°
		/// </summary>
		public Sprite Navigator;

		/// <summary>
		/// Must not be null. Its sprites blink through Alpha and use additive blending while shown.
		/// </summary>
		public SpriteList HilightSpriteList;

		/// <summary>
		/// Condition to finish to show
		/// </summary>
		public InstructionCompleteCondition CompleteCondition;
		
		/// <summary>
		/// nd-ok button to finish to show
		/// </summary>
		public bool PushOkToPass;

		/// <summary>
		/// Pauses the game on show, keeps the entry visible through OnPause, and decides in Hide
		/// whether the game resumes.
		/// </summary>
		public bool PauseGame;
		public bool ShowValkyl;
		public bool ShowControl;
		public bool DimScreen;
		
		public bool ShowPush;
	}
}
