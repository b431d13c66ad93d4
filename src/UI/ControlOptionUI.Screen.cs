using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using FlatRedBall.Audio;
using X10.FRB;

namespace Trashman.UI
{
    /// <summary>
    /// The controls screen: a row for each ControlMenuItem with its primary, secondary and game pad
    /// binding, the column chosen with Left and Right. Ok on a binding the row lets the player
    /// change waits for the next key or mouse button (a game pad button in the game pad column);
    /// Cancel stops the wait. OK saves the rows as the ControlMapList and applies them, Cancel
    /// reads the saved ones back. The last row shows the game pad layout (ControlOptionXBOXUI).
    /// </summary>
    public partial class ControlOptionUI : PopupUI, IProcessable
    {
        private static readonly string[] ColumnName = { "Primary", "Secondary", "Game pad" };

        private int _column;
        private bool _capturing;
        /// <summary>
        /// The inputs that were down in the last frame of the wait, saved as GameInput writes them.
        /// </summary>
        private List<string> _down = new List<string>();
        private bool _showingLayout;

        private ControlOptionUI()
            : base("Control", 8, @"Content/GUI/CTL/popup_btn_cancel", @"Content/GUI/CTL/popup_btn_ok")
        {
        }

        private static ControlOptionUI _instance;
        public static ControlOptionUI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ControlOptionUI();
            }
            return _instance;
        }

        public static void DeleteInstance()
        {
            _instance = null;
        }

        public void Show(bool inGame, ControlOptionExitEventHandler onExit)
        {
            Open(inGame, onExit == null ? null : new Action(onExit));
        }

        protected override void Build()
        {
            ProcessManager.AddProcess(ControlOptionXBOXUI.GetInstance());
        }

        protected override void Teardown()
        {
            ProcessManager.RemoveProcess(ControlOptionXBOXUI.GetInstance());
            ControlOptionXBOXUI.DeleteInstance();
        }

        protected override void OnShow()
        {
            _column = 0;
            _capturing = false;
            _showingLayout = false;
        }

        protected override int ItemCount
        {
            get { return MovementAndCombatInput.Count + 1; }
        }

        protected override string ItemText(int item)
        {
            if (item == MovementAndCombatInput.Count)
                return "Game pad layout";

            ControlMenuItem row = MovementAndCombatInput[item];
            string text = row.Name;
            for (int i = 0; i < ColumnName.Length; i++)
            {
                GameInput input = Binding(row, i);
                string name = input == null ? "-" : input.GetName();
                if (item == _selected && i == _column)
                    name = _capturing ? "[ ? ]" : "[" + name + "]";
                text += "  " + name;
            }
            return text;
        }

        protected override void ItemInput(int item)
        {
            if (item == MovementAndCombatInput.Count)
            {
                if (InputControlBinder.KeyPushed(TrashmanControl.Ok))
                {
                    _showingLayout = true;
                    ControlOptionXBOXUI.GetInstance().Show(OnLayoutExit);
                    AudioManager.PlaySound("ok");
                }
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Left) && _column > 0)
            {
                _column--;
                AudioManager.PlaySound("cursor");
                Refresh();
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Right) && _column < ColumnName.Length - 1)
            {
                _column++;
                AudioManager.PlaySound("cursor");
                Refresh();
            }
            else if (InputControlBinder.KeyPushed(TrashmanControl.Ok) && Changeable(MovementAndCombatInput[item], _column))
            {
                // What is down now, the Ok key among it, is not taken; only a new press is.
                _capturing = true;
                _down = DownInputs(_column == 2).ConvertAll(input => input.ToString());
                AudioManager.PlaySound("ok");
                Refresh();
            }
        }

        /// <summary>
        /// Takes the keys while the layout shows and while a new binding is awaited.
        /// </summary>
        protected override bool TakeInput()
        {
            if (_showingLayout)
                return true;
            if (!_capturing)
                return false;

            List<GameInput> down = DownInputs(_column == 2);
            GameInput input = down.Find(pressed => !_down.Contains(pressed.ToString()));
            _down = down.ConvertAll(pressed => pressed.ToString());
            if (InputControlBinder.KeyPushed(TrashmanControl.Cancel))
            {
                _capturing = false;
                AudioManager.PlaySound("ok");
                Refresh();
            }
            else if (input != null)
            {
                ControlMenuItem row = MovementAndCombatInput[_selected];
                if (_column == 0)
                    row.PrimaryInput = input;
                else if (_column == 1)
                    row.SecondaryInput = input;
                else
                    row.Xbox360Input = input;
                _capturing = false;
                AudioManager.PlaySound("ok");
                Refresh();
            }
            return true;
        }

        protected override void ButtonPushed(int button)
        {
            if (button == 1)
            {
                SaveControlMapping();
                ApplyControlMapping();
            }
            else
            {
                LoadControlMapping();
            }
            Exit();
        }

        private void OnLayoutExit()
        {
            _showingLayout = false;
        }

        private static GameInput Binding(ControlMenuItem row, int column)
        {
            return column == 0 ? row.PrimaryInput : column == 1 ? row.SecondaryInput : row.Xbox360Input;
        }

        private static bool Changeable(ControlMenuItem row, int column)
        {
            return column == 0 ? row.ChangePrimary : column == 1 ? row.ChangeSecondary : row.Change360;
        }

        /// <summary>
        /// The keys and mouse buttons down now, or for the game pad column the pad buttons.
        /// </summary>
        private static List<GameInput> DownInputs(bool gamePad)
        {
            List<GameInput> down = new List<GameInput>();
            if (gamePad)
            {
                foreach (Buttons button in Enum.GetValues(typeof(Buttons)))
                    down.Add(new GamePadButtonInput(button));
            }
            else
            {
                foreach (Keys key in Keyboard.GetState().GetPressedKeys())
                    down.Add(new KeyboardButtonInput(key));
                foreach (FlatRedBall.Input.Mouse.MouseButtons button in Enum.GetValues(typeof(FlatRedBall.Input.Mouse.MouseButtons)))
                    down.Add(new MouseButtonInput(button));
            }
            return down.FindAll(input => input.IsDown());
        }
    }
}
