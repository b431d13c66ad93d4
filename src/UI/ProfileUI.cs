/*
 * Builds the profile list on PopupUI by supplying its overridable parts: the row count, the row
 * texts, per-row input and an input hook. Rows are indexed by position in ProfileManager.Profiles,
 * plus one index past the end for the new-profile row. Two modes take over from normal row input.
 * The first is a pending deletion, which waits for Ok or Cancel. The second is name typing, which
 * reads the raw keyboard and compares it with the previous frame so each key press counts once.
 * Results and prompts show in a detail caption under the rows.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using Trashman.Profile;

namespace Trashman.UI
{
    /// <summary>
    /// The profiles with their total score, and a last row that makes a new one. Ok on a profile
    /// makes it the one in use, the DeleteProfile control deletes it after a second Ok, and the
    /// ProfileScore control shows its best score of each stage. A new profile's name is typed on
    /// the keyboard and ended with Enter.
    /// </summary>
    public class ProfileUI : PopupUI
    {
        private const int MaxNameLength = 12;

        private Text _detail;
        private bool _confirmDelete;
        private bool _naming;
        private string _name;
        private KeyboardState _lastKeys;

        private ProfileUI()
            : base("Profile", 5, @"Content/GUI/CTL/PLF_btn_back")
        {
        }

        private static ProfileUI _instance;
        public static ProfileUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ProfileUI();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        public void Show(bool inGame, ProfileOutEventHandler onExit)
        {
            // A null handler stays null; any other handler is wrapped in an Action for Open.
            Open(inGame, onExit == null ? null : new Action(onExit));
        }

        protected override void Build()
        {
            // Places the detail caption one row gap below the last row; with 5 rows it goes to y
            // -11.
            _detail = AddText(12.0f, -1.0f - 2.0f * _rows.Count);
        }

        protected override void OnShow()
        {
            // Clears any deletion or naming left pending when the popup was last closed.
            _confirmDelete = false;
            _naming = false;
            _detail.DisplayText = string.Empty;
        }

        protected override int ItemCount
        {
            // One more than the profile count, for the new-profile row; with no profiles that row
            // is the only one, at index 0.
            get { return ProfileManager.Profiles.Count + 1; }
        }

        protected override string ItemText(int item)
        {
            if (item == ProfileManager.Profiles.Count)
                return _naming ? "Name: " + _name + "_" : "New profile";

            UserProfile profile = ProfileManager.Profiles[item];
            // The number shown is the sum of the profile's stage scores; for example, 7000 and
            // 8500 give 15500.
            int total = 0;
            foreach (int score in profile.Score)
                total += score;
            // The star marks the profile that is the same object as GameSetting.CurrentProfile.
            return (profile == GameSetting.CurrentProfile ? "* " : string.Empty) + profile.Name + "  " + total;
        }

        protected override void ItemInput(int item)
        {
            if (item == ProfileManager.Profiles.Count)
            {
                if (InputControlBinder.KeyPushed(TrashmanControl.Ok))
                {
                    _naming = true;
                    _name = string.Empty;
                    // Snapshots the keys held now, so TakeInput treats only keys pushed after this
                    // moment as typed.
                    _lastKeys = Keyboard.GetState();
                    AudioManager.PlaySound("ok");
                    Refresh();
                }
                return;
            }

            UserProfile profile = ProfileManager.Profiles[item];
            if (InputControlBinder.KeyPushed(TrashmanControl.Ok))
            {
                ProfileManager.SelectProfile(profile);
                AudioManager.PlaySound("ok");
                Refresh();
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.DeleteProfile))
            {
                // Only arms the deletion; TakeInput carries it out on the next Ok.
                _confirmDelete = true;
                _detail.DisplayText = "Delete " + profile.Name + "? Ok / Cancel";
                AudioManager.PlaySound("cursor");
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.ProfileScore))
            {
                _detail.DisplayText = "Best scores: " + string.Join(" / ", profile.Score);
                AudioManager.PlaySound("cursor");
            }
        }

        /// <summary>
        /// Takes the keys while a deletion waits for its Ok and while a name is typed.
        /// </summary>
        protected override bool TakeInput()
        {
            // While a deletion is pending, every key except Ok and Cancel is swallowed.
            if (_confirmDelete)
            {
                if (InputControlBinder.KeyPushed(TrashmanControl.Ok))
                {
                    _confirmDelete = false;
                    // Deletes the profile under the inherited cursor _selected.
                    ProfileManager.DeleteProfile(ProfileManager.Profiles[_selected]);
                    _detail.DisplayText = string.Empty;
                    AudioManager.PlaySound("ok");
                    Refresh();
                }
                else if (InputControlBinder.KeyPushed(TrashmanControl.Cancel))
                {
                    _confirmDelete = false;
                    _detail.DisplayText = string.Empty;
                    AudioManager.PlaySound("ok");
                }
                return true;
            }
            if (_naming)
            {
                KeyboardState keys = Keyboard.GetState();
                foreach (Keys key in keys.GetPressedKeys())
                {
                    // Keys already down last frame are skipped, so holding a key types it only
                    // once.
                    if (_lastKeys.IsKeyDown(key))
                        continue;
                    // Enter creates a profile only for a trimmed, non-empty name that no other
                    // profile has. Otherwise Enter falls through to Letter, which types nothing
                    // for it.
                    if (key == Keys.Enter && _name.Trim().Length > 0 && !Exists(_name.Trim()))
                    {
                        _naming = false;
                        ProfileManager.CreateProfile(_name.Trim());
                        AudioManager.PlaySound("ok");
                    }
                    else if (key == Keys.Escape)
                    {
                        // Escape leaves naming without creating anything; the typed text is reset
                        // when naming starts again.
                        _naming = false;
                    }
                    else if (key == Keys.Back && _name.Length > 0)
                    {
                        _name = _name.Substring(0, _name.Length - 1);
                    }
                    else if (_name.Length < MaxNameLength)
                    {
                        _name += Letter(key, keys.IsKeyDown(Keys.LeftShift) || keys.IsKeyDown(Keys.RightShift));
                    }
                }
                // Saved every frame so the next frame's edge test compares against this one.
                _lastKeys = keys;
                Refresh();
                return true;
            }
            return false;
        }

        private static bool Exists(string name)
        {
            foreach (UserProfile profile in ProfileManager.Profiles)
            {
                // The comparison ignores case, so "Bob" and "BOB" count as the same name.
                if (string.Equals(profile.Name, name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The character a key types in a name: letters, digits and the space; other keys type
        /// nothing.
        /// </summary>
        private static string Letter(Keys key, bool shift)
        {
            if (key >= Keys.A && key <= Keys.Z)
                return shift ? key.ToString() : key.ToString().ToLower();
            if (key >= Keys.D0 && key <= Keys.D9)
                return ((int)(key - Keys.D0)).ToString();
            if (key == Keys.Space)
                return " ";
            return string.Empty;
        }
    }
}
