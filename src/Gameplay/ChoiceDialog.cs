/*
 * Shows one shared modal panel of locked text fields, centered horizontally, with two command
 * buttons near its bottom edge. ShowOptions places fields to the right of one- or two-line labels
 * and sizes the panel from the field count. ShowMessage and ShowMessageWithButtons use a fixed 185
 * by 155 panel, set a label on each field, and can draw a title instead of side labels. Tick
 * closes the panel when a touch that began outside it is followed by a drag, unless the touch came
 * back inside, and runs onClose first; command 0 does the same. Other commands pass to the current
 * scene, and keys go to the focused field.
 */
using System;
using UnityEngine;
using Core;
using Network;
using Game;
using App.Localization;

namespace Gameplay
{
	public class ChoiceDialog : Overlay
	{

        /// <summary>
        /// Created lazily by GetInstance, so all callers share one panel.
        /// </summary>
        public static ChoiceDialog Instance;
        public TextField[] Options;
        private string message;
        private int panelX;
        private int panelY;
        private int panelWidth;
        private int panelHeight;
        private int focusIndex;
        /// <summary>
        /// Holds 5 while a touch that began outside the panel can still close it, and 0 otherwise.
        /// </summary>
        private sbyte touchState;
        /// <summary>
        /// Runs before the panel hides, on command 0 or an outside tap. ShowMessage and
        /// ShowMessageWithButtons clear it; ShowOptions keeps it.
        /// </summary>
        public IResettable onClose;
        private int messageWidth;
        /// <summary>
        /// Per-field label lines for ShowOptions. It is null in the message layouts, which is what
        /// Draw checks.
        /// </summary>
        private string[][] optionLabels;
        private bool useHeader;
        /// <summary>
        /// Set by an outside touch and cleared when the following drag is handled.
        /// </summary>
        private bool tappedOutside;
        public static ChoiceDialog GetInstance()
        {
            if (Instance != null)
            {
                return Instance;
            }
            return Instance = new ChoiceDialog();
        }
        public override void OnCommand(int command)
        {
            // Command 0 is the close command that ShowOptions and ShowMessage attach to ItemUp.
            if (command == 0)
            {
                if (onClose != null)
                {
                    onClose.Execute();
                }
                Hide();
                return;
            }
            GameScreen.CurrentScene.OnCommand(command);
        }
        public ChoiceDialog()
        {
            // Every show method resets the width and X, so these values apply only before the
            // first show.
            panelWidth = 190;
            panelX = (GameScreen.ScreenWidth - panelWidth) / 2;
        }
        public override void ShowPage(int height)
        {
            // The argument is ignored, and the layout is rebuilt at full screen height from the
            // saved fields, message, labels and confirm command. ShowOptions must have run with
            // labels first, because it indexes them.
            height = GameScreen.ScreenHeight;
            ShowOptions(Options, message, optionLabels, ItemDown, height);
        }
        public void ResetLayout()
        {
            panelWidth = 210;
            panelX = (GameScreen.ScreenWidth - panelWidth) / 2;
        }
        public void ShowOptions(TextField[] fields, string text, string[][] labels, DrawCommand confirm, int height)
        {
            // ShowOptions has no header and always gets a fresh close button with command 0 as
            // ItemUp.
            useHeader = false;
            ItemUp = new DrawCommand(StringTable.CloseLabel, 0);
            ResetLayout();
            ItemDown = confirm;
            message = text;
            Options = fields;
            optionLabels = labels;
            // Height is n field heights, plus n + 1 gaps of 20, plus 6 pixels; 3 fields of 30 give
            // 90 + 80 + 6 = 176. fields must not be empty.
            panelHeight = fields[0].Height * fields.Length + 20 * (fields.Length + 1) + 6;
            // With the keyboard hidden, TopOffset is also taken off the height. The offset used is
            // Controller.Combo when nonzero, else HeaderOffset, and the panel is centered in what
            // remains.
            bool visible = TouchScreenKeyboard.visible;
            if (!visible)
            {
                panelY = (height - GameScreen.TopOffset - ((Controller.Combo != 0) ? Controller.Combo : GameScreen.HeaderOffset) - panelHeight) / 2;
            }
            else
            {
                panelY = (height - ((Controller.Combo != 0) ? Controller.Combo : GameScreen.HeaderOffset) - panelHeight) / 2;
            }
            // The close button sits left of center and the confirm button right of it. Both are
            // raised half of Controller.Stage above the panel's bottom edge.
            ItemUp.OffsetX = GameScreen.CenterX - 10 - ListMenu.reserveA / 2;
            ItemUp.OffsetY = panelY + panelHeight - Controller.Stage / 2;
            ItemDown.OffsetX = GameScreen.CenterX + 10 + ListMenu.reserveA / 2;
            ItemDown.OffsetY = panelY + panelHeight - Controller.Stage / 2;
            int y = panelY + 3;
            int labelWidth = 0;
            // Finds the widest label line across all fields, so every field gets the same width.
            for (int i = 0; i < fields.Length; i++)
            {
                for (int j = 0; j < labels[i].Length; j++)
                {
                    if (labelWidth < Fonts.Regular.MeasureWidth(labels[i][j]))
                    {
                        labelWidth = Fonts.Regular.MeasureWidth(labels[i][j]);
                    }
                }
            }
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i].IsLocked = true;
                fields[i].IsEnabled = false;
                // Fields fill the width the labels leave and end 20 pixels inside the right edge;
                // width 210 with labelWidth 50 gives a field width of 100 at panelX + 90. Each
                // field is preceded by a 20 pixel gap, matching the height formula.
                fields[i].Width = panelWidth - 60 - labelWidth;
                fields[i].PosX = panelX + panelWidth - fields[i].Width - 20;
                y += 20;
                fields[i].PosY = y;
                y += fields[i].Height;
            }
            // The message width plus 50, but at least 80 pixels.
            messageWidth = Fonts.Regular.MeasureWidth(text) + 50;
            if (messageWidth < 80)
            {
                messageWidth = 80;
            }
            ApplyFocus();
        }
        public void ShowMessage(TextField[] fields, string text, string[] labels, DrawCommand confirm, int height, bool withHeader)
        {
            // Drops any close callback from an earlier show, so it does not run when this message
            // closes.
            if (onClose != null)
            {
                onClose = null;
            }
            panelWidth = 185;
            panelX = (GameScreen.ScreenWidth - panelWidth) / 2;
            message = text;
            Options = fields;
            ItemDown = confirm;
            ItemUp = new DrawCommand(StringTable.CloseLabel, 0);
            useHeader = withHeader;
            optionLabels = null;
            panelHeight = 155;
            bool visible = TouchScreenKeyboard.visible;
            if (!visible)
            {
                panelY = (height - GameScreen.TopOffset - ((Controller.Combo != 0) ? Controller.Combo : GameScreen.HeaderOffset) - panelHeight) / 2;
            }
            else
            {
                panelY = (height - ((Controller.Combo != 0) ? Controller.Combo : GameScreen.HeaderOffset) - panelHeight) / 2;
            }
            // Fields start half a large line below a 20 pixel top margin and are stacked with 5
            // pixel gaps, each taking its own label.
            int y = panelY + 20 + Fonts.Large.GetLineHeight() / 2;
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i].IsLocked = true;
                fields[i].IsEnabled = false;
                fields[i].Width = panelWidth - 40;
                fields[i].PosX = panelX + panelWidth - fields[i].Width - 22;
                fields[i].PosY = y;
                y += fields[i].Height + 5;
                fields[i].LabelText = labels[i];
            }
            messageWidth = Fonts.Regular.MeasureWidth(text) + 50;
            if (messageWidth < 80)
            {
                messageWidth = 80;
            }
            // The button sides are swapped from ShowOptions: confirm is on the left and ItemUp on
            // the right. They are spaced by ListMenu.reserveA and raised by half of reserveB.
            ItemDown.OffsetX = (int)(GameScreen.ScreenWidth / 2 - 5 - ListMenu.reserveA / 2);
            ItemDown.OffsetY = (int)(panelY + panelHeight - ListMenu.reserveB / 2);
            ItemUp.OffsetX = (int)(GameScreen.ScreenWidth / 2 + 5 + ListMenu.reserveA / 2);
            ItemUp.OffsetY = (int)(panelY + panelHeight - ListMenu.reserveB / 2);
            ApplyFocus();
        }
        public void ShowMessageWithButtons(TextField[] fields, string text, string[] labels, DrawCommand confirm, DrawCommand cancel, int height, bool withHeader)
        {
            if (onClose != null)
            {
                onClose = null;
            }
            panelWidth = 185;
            panelX = (GameScreen.ScreenWidth - panelWidth) / 2;
            message = text;
            Options = fields;
            ItemDown = confirm;
            // Same layout as ShowMessage, but the caller supplies the second button in place of
            // the close command.
            ItemUp = cancel;
            useHeader = withHeader;
            optionLabels = null;
            panelHeight = 155;
            bool visible = TouchScreenKeyboard.visible;
            if (!visible)
            {
                panelY = (height - GameScreen.TopOffset - ((Controller.Combo != 0) ? Controller.Combo : GameScreen.HeaderOffset) - panelHeight) / 2;
            }
            else
            {
                panelY = (height - ((Controller.Combo != 0) ? Controller.Combo : GameScreen.HeaderOffset) - panelHeight) / 2;
            }
            int y = panelY + 20 + Fonts.Large.GetLineHeight() / 2;
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i].IsLocked = true;
                fields[i].IsEnabled = false;
                fields[i].Width = panelWidth - 40;
                fields[i].PosX = panelX + panelWidth - fields[i].Width - 22;
                fields[i].PosY = y;
                y += fields[i].Height + 5;
                fields[i].LabelText = labels[i];
            }
            messageWidth = Fonts.Regular.MeasureWidth(text) + 50;
            if (messageWidth < 80)
            {
                messageWidth = 80;
            }
            ItemDown.OffsetX = (int)(GameScreen.ScreenWidth / 2 - 5 - ListMenu.reserveA / 2);
            ItemDown.OffsetY = (int)(panelY + panelHeight - ListMenu.reserveB / 2);
            ItemUp.OffsetX = (int)(GameScreen.ScreenWidth / 2 + 5 + ListMenu.reserveA / 2);
            ItemUp.OffsetY = (int)(panelY + panelHeight - ListMenu.reserveB / 2);
            ApplyFocus();
        }
        public override void Tick()
        {
            base.Tick();
            // A touch that begins outside the panel is consumed and marks a pending close.
            if (GameScreen.IsTouchBegan && !GameScreen.IsPointInRectInt(panelX, panelY, panelWidth, panelHeight))
            {
                touchState = 5;
                GameScreen.IsTouchBegan = false;
                tappedOutside = true;
            }
            if (tappedOutside)
            {
                // Touching back inside the panel before the drag cancels the pending close.
                if (GameScreen.IsTouchActive && touchState == 5 && GameScreen.PointInRectInt(panelX, panelY, panelWidth, panelHeight))
                {
                    touchState = 0;
                }
                // The drag flag is consumed. The panel closes only if the pending close still
                // stands, running onClose before Hide.
                if (GameScreen.IsDragging)
                {
                    GameScreen.IsDragging = false;
                    tappedOutside = false;
                    if (touchState == 5)
                    {
                        touchState = 0;
                        if (onClose != null)
                        {
                            onClose.Execute();
                        }
                        Hide();
                    }
                }
            }
            // All fields update after the touch handling.
            for (int i = 0; i < Options.Length; i++)
            {
                Options[i].Update();
            }
            // While the on-screen keyboard is open, a new touch closes it and is consumed.
            if (GameScreen.IsTouchBegan && TouchKeyboard.Keyboard != null)
            {
                TouchKeyboard.Close();
                GameScreen.IsTouchBegan = false;
            }
        }
        private void ApplyFocus()
        {
            for (int i = 0; i < Options.Length; i++)
            {
                Options[i].SetFocus(false);
            }
            // focusIndex is never assigned in this class, so the first field always takes focus,
            // and an empty Options array throws here. ItemLeft is cleared so no left command
            // shows.
            Options[focusIndex].SetFocus(true);
            ItemLeft = null;
        }
        public override void OnKey(int key)
        {
            for (int i = 0; i < Options.Length; i++)
            {
                // Only focused fields receive the key, before the base overlay handles it.
                if (Options[i].IsFocused())
                {
                    Options[i].HandleKey(key);
                }
            }
            base.OnKey(key);
        }
        public override void Draw(GuiPainter g)
        {
            GameScreen.BeginCameraTransform(g);
            GameScreen.Backdrop.Begin(g);
            GameScreen.Backdrop.DrawFrame(g, panelX, panelY, panelWidth, panelHeight, -1, false);
            if (!useHeader)
            {
                for (int i = 0; i < Options.Length; i++)
                {
                    // Each field draws clipped to the panel, inset 4 pixels on each side.
                    g.SetClip(panelX + 4, panelY, panelWidth - 8, panelHeight);
                    if (optionLabels != null)
                    {
                        // Labels start just left of their field, but no further right than 20
                        // pixels from the panel's left edge.
                        int x = Options[i].PosX - Fonts.Regular.MeasureWidth(optionLabels[i][0]) - 5;
                        if (x > panelX + 20)
                        {
                            x = panelX + 20;
                        }
                        int lines = 2;
                        // A second label line equal to GetString5's string is skipped. Each label
                        // array needs at least two entries.
                        if (optionLabels[i][1].Equals(StringResources.GetString5()))
                        {
                            lines = 1;
                        }
                        for (int j = 0; j < lines; j++)
                        {
                            // Lines are centered on the field's middle. With LineSpacing 14 and
                            // two lines, they start 14 pixels above center and at center.
                            Fonts.Regular.DrawText(g, optionLabels[i][j], (float)x, (float)(Options[i].PosY + Options[i].Height / 2 - Controller.LineSpacing * lines / 2 + Controller.LineSpacing * j), 0);
                        }
                    }
                    Options[i].Draw(g);
                }
            }
            else
            {
                // Header mode draws the input title centered on screen instead of side labels.
                Fonts.Title.DrawText(g, StringTable.InputTitle, (float)(GameScreen.ScreenWidth / 2), (float)(panelY + Fonts.Large.GetLineHeight() / 2), 2);
                for (int k = 0; k < Options.Length; k++)
                {
                    g.SetClip(panelX + 4, panelY, panelWidth - 8, panelHeight);
                    Options[k].Draw(g);
                }
            }
            // The base overlay draws last, over the fields.
            base.Draw(g);
        }
    }
}
