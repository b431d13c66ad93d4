using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.IO.IsolatedStorage;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using X10.FRB;

namespace Trashman.UI
{
	/// <summary>
	/// 업적 해금 UI
	/// </summary>
	public class AchievementAcquireUI : IProcessable
	{
		#region Field

		int _processID;
		ProcessStatus _status;

		Texture2D _texture;

		float _delayTime;
		List<int> _toShowQueue;
		List<int> _showQueue;
		List<float> _showTime;
		List<Sprite> _panel;

		#endregion

		#region Property

		public int ProcessID
		{
			get { return _processID; }
		}

		public ProcessStatus Status
		{
			get { return _status; }
		}

		#endregion

		#region Event

		public event ProfileOutEventHandler OnHide;

		#endregion

		#region private Constructor

		AchievementAcquireUI()
		{
			_texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/ach_acquire");

			_toShowQueue = new List<int>();

			_showQueue = new List<int>();
			_showTime = new List<float>();
			_panel = new List<Sprite>();
		}

		#endregion

		#region Singleton

		static AchievementAcquireUI _instance;

		public static AchievementAcquireUI GetInstance()
		{
			if (_instance == null)
			{
				_instance = new AchievementAcquireUI();
			}

			return _instance;
		}

		public static void DeleteInstance()
		{
			_instance = null;
		}

		#endregion

		#region Method

		public void Show(int acquireIndex)
		{
			// Delay 중이 아닐 때 바로 보여줌
			if (_showQueue.Count == 0)
			{
				ShowNext(acquireIndex);

				// Later unlocks are shown 0.2 s apart.
				_delayTime = 0.2f;
			}
			else
			{
				// Delay 중일 때 큐에 등록
				_toShowQueue.Add(acquireIndex);
			}
		}

		private void ShowNext(int index)
		{
			// 배경 보여줌
			Sprite panel = SpriteManager.AddSprite(_texture, SpriteManager.TopLayer);
			panel.ScaleX = 27.0f;
			panel.ScaleY = 0.0f;
			panel.AttachTo(GameSetting.ActiveCamera, false);
			// Each panel still on screen pushes the new one up 12 units from the bottom of the
			// view.
			panel.RelativePosition = new Vector3(0,
				10.0f - GameSetting.ActiveCamera.GetYViewVolByDistance(100) + 12 * _showQueue.Count, -100);

			// Queue 에 등록
			_panel.Add(panel);
			_showTime.Add(4.0f);
			_showQueue.Add(index);
		}

		#endregion

		#region IProcessable

		public void OnRegister(int processID)
		{
			_processID = processID;
			_status = ProcessStatus.Running;
		}

		public void OnPause()
		{
			_status = ProcessStatus.Pause;
		}

		public void OnResume()
		{
			_status = ProcessStatus.Running;
		}

		public void OnRemove()
		{
			_status = ProcessStatus.Zombie;
			for (int i = 0; i < _panel.Count; i++)
			{
				// Panels removed before 3.75 s have no icon or texts yet.
				if (_panel[i].Children.Count > 0)
				{
					SpriteManager.RemoveSprite(_panel[i].Children[0] as Sprite);
					TextManager.RemoveText(_panel[i].Children[0] as Text);
					TextManager.RemoveText(_panel[i].Children[0] as Text);
				}
				SpriteManager.RemoveSprite(_panel[i]);
			}
		}

		public void Update()
		{
			// 다음 업적 UI 표시 딜레이를 줄여주고 딜레이가 끝나면 표시
			if (_toShowQueue.Count > 0)
			{
				_delayTime -= TimeManager.SecondDifference;

				if (_delayTime <= 0)
				{
					ShowNext(_toShowQueue[0]);

					_toShowQueue.RemoveAt(0);
					_delayTime = 0.2f;
				}
			}

			// 업적 UI 표시 시간을 줄여주고 시간에 따라 UI배경을 출력하고 보이지 않게 함
			for (int i = 0; i < _panel.Count; i++)
			{
				// The previous frame's time lets each phase's setup run only on the frame the
				// countdown crosses its threshold.
				float temp = _showTime[i];
				_showTime[i] -= TimeManager.SecondDifference;
				
				if (_showTime[i] <= 0)
				{
					SpriteManager.RemoveSprite(_panel[i].Children[0] as Sprite);
					TextManager.RemoveText(_panel[i].Children[0] as Text);
					TextManager.RemoveText(_panel[i].Children[0] as Text);
					SpriteManager.RemoveSprite(_panel[i]);					
				}
				else if (_showTime[i] <= 0.25f)
				{
					// 사라지는 연출
					if (temp > 0.25f)
					{
						_panel[i].RelativeVelocity.Z = 100;
						// Alpha falls by 4 per second, so the panel is fully transparent in the
						// last 0.25 s.
						_panel[i].AlphaRate = -4f;
						AudioManager.PlaySound("roll");
					}
				}
				else if (_showTime[i] <= 3.75f)
				{
					// 포인트 정보를 표시할 UI 붙임
					if (temp > 3.75f)
					{
						_panel[i].ScaleXVelocity = 0;
						_panel[i].ScaleYVelocity = 0;
						_panel[i].ScaleX = 27.0f;
						_panel[i].ScaleY = 6.5f;

						// UI 생성
						Sprite icon = SpriteManager.AddSprite(AchievementUI._texture, SpriteManager.TopLayer);
						icon.AttachTo(_panel[i], false);
						icon.ScaleX = 4.5f;
						icon.ScaleY = 4.0f;
						icon.RelativePosition = new Vector3(-19.6f, 0, 0.1f);
						// The icon sheet is an 8 x 8 grid of 0.125 cells; index 10 gives column 2,
						// row 1, so U runs 0.25 to 0.375 and V runs 0.125 to 0.25.
						icon.LeftTextureCoordinate = 0.125f * (_showQueue[i] % 8);
						icon.RightTextureCoordinate = 0.125f * (_showQueue[i] % 8 + 1);
						icon.TopTextureCoordinate = 0.125f * (_showQueue[i] / 8);
						icon.BottomTextureCoordinate = 0.125f * (_showQueue[i] / 8 + 1);

						Text name = new Text(GameSetting.CaptionFont);
						TextManager.AddToLayer(name, SpriteManager.TopLayer);
						name.AttachTo(_panel[i], false);
						name.RelativePosition.Z = 0.1f;
						name.DisplayText = Profile.Achievement.Data[_showQueue[i]].Name;
						name.Scale = 1.0f;
						name.Spacing = 1.0f;
						name.HorizontalAlignment = HorizontalAlignment.Center;
						name.VerticalAlignment = VerticalAlignment.Center;

						Text point = new Text(GameSetting.CaptionFont);
						TextManager.AddToLayer(point, SpriteManager.TopLayer);
						point.AttachTo(_panel[i], false);
						point.RelativePosition = new Vector3(19.6f, 0, 0.1f);
						point.DisplayText = Profile.Achievement.Data[_showQueue[i]].Point.ToString();
						point.Scale = 2.5f;
						point.Spacing = 2.5f;
						point.HorizontalAlignment = HorizontalAlignment.Center;
						point.VerticalAlignment = VerticalAlignment.Center;
					}
				}
				else if (_showTime[i] <= 3.825f)
				{
					// 마무리 연출
					if (temp > 3.825f)
					{
						_panel[i].ScaleXVelocity = 300.0f;
						_panel[i].ScaleYVelocity = -100.0f;
						AudioManager.PlaySound("success");
					}
				}
				else if (_showTime[i] <= 3.9f)
				{
					// Timeline from 4.0 s: at 3.9 the panel opens vertically, at 3.825 it springs
					// back, and at 3.75 it is fixed at 27 x 6.5 and gets its icon and texts.
					if (temp > 3.9f)
					{
						_panel[i].ScaleXVelocity = -300.0f;
						_panel[i].ScaleYVelocity = 200.0f;
					}
				}
			}

			// Panels are added in time order with the same 4-second lifetime, so the oldest always
			// expires first; only one entry is dropped per frame.
			if (_showTime.Count > 0 && _showTime[0] <= 0)
			{
				_panel.RemoveAt(0);
				_showTime.RemoveAt(0);
				_showQueue.RemoveAt(0);
			}
		}

		public void PausedUpdate()
		{
			// Notices keep animating and expiring while the game is paused.
			Update();
		}

		#endregion
	}
}
