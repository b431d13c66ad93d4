using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
using FlatRedBall.Graphics;
using Trashman.Profile;

namespace Trashman.UI
{
    /// <summary>
    /// The list of achievements: each row shows the icon, the name and the progress, and the
    /// description of the selected one stands under the list.
    /// </summary>
    public class AchievementUI : PopupUI
    {
        /// <summary>
        /// The icon sheet, an 8 x 8 grid of 0.125 cells in Data order; AchievementAcquireUI
        /// takes its icons from it too.
        /// </summary>
        public static Texture2D _texture;

        private List<Sprite> _icons = new List<Sprite>();
        private Text _description;

        static AchievementUI()
        {
            _texture = FlatRedBallServices.Load<Texture2D>(@"Content/GUI/CTL/ach_icon");
        }

        private AchievementUI()
            : base("Achievements", 6, @"Content/GUI/CTL/PLF_btn_back")
        {
        }

        private static AchievementUI _instance;
        public static AchievementUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AchievementUI();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        public void Show(bool inGame, AudioOptionExitEventHandler onExit)
        {
            Open(inGame, onExit == null ? null : new Action(onExit));
        }

        protected override void Build()
        {
            _icons.Clear();
            for (int i = 0; i < _rows.Count; i++)
            {
                _icons.Add(AddSprite(_texture, 2.0f, -1.0f - 2.0f * i, 0.9f, 0.9f));
            }
            _description = AddText(12.0f, -1.0f - 2.0f * _rows.Count);
        }

        protected override int ItemCount
        {
            get { return Achievement.Data.Length; }
        }

        protected override string ItemText(int item)
        {
            AchievementData data = Achievement.Data[item];
            return data.Name + "  " + data.CurrentCount + " / " + data.MaxCount;
        }

        /// <summary>
        /// Sets each row's icon cell; an achievement not yet reached shows its icon faded.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();
            for (int i = 0; i < _icons.Count && _top + i < ItemCount; i++)
            {
                int item = _top + i;
                _icons[i].LeftTextureCoordinate = 0.125f * (item % 8);
                _icons[i].RightTextureCoordinate = 0.125f * (item % 8 + 1);
                _icons[i].TopTextureCoordinate = 0.125f * (item / 8);
                _icons[i].BottomTextureCoordinate = 0.125f * (item / 8 + 1);
                _icons[i].Alpha = Achievement.Data[item].CurrentCount >= Achievement.Data[item].MaxCount ? 1.0f : 0.4f;
            }
            _description.DisplayText = _selected < ItemCount ? Achievement.Data[_selected].Description : string.Empty;
        }
    }
}
