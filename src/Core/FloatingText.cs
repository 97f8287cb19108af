/*
 * Shows a short-lived label, such as a signed amount, an item name or plain text, with an optional
 * icon at a point in the scene. Advance is called once per tick: it counts down a start delay,
 * then ages the label, moves it against riseStep for two ticks and along it afterwards, and
 * removes it from GameScreen.Effects after age 40. Draw renders the label under Controller.Scale,
 * adds the camera transform on PlayScreen, and shows nothing while the delay lasts.
 */
using App.Dialogs;
using App.Localization;
using Gameplay;
using Network;

namespace Core
{
	public class FloatingText
	{
		/// <summary>
		/// Positive amounts get the GetString226 prefix, zero is replaced by GetString5, and
		/// negative amounts keep the field's initial text ahead of the number, which already
		/// carries its minus sign. riseStep is cast to sbyte, so values outside -128..127 wrap.
		/// </summary>
		public FloatingText(int x, int y, int amount, int riseStep, TextureImage image, int delay, int eventIconId, int itemIconId)
		{
			this.delay = delay;
			this.riseStep = (sbyte)riseStep;
			this.x = x;
			this.y = y;
			if (amount > 0)
			{
				this.text = StringResources.GetString226();
			}
			this.text = this.text + amount;
			if (amount == 0)
			{
				this.text = StringResources.GetString5();
			}
			this.image = image;
			this.isPlainText = false;
			this.fontStyle = -1;
			this.eventIconId = eventIconId;
			this.itemIconId = itemIconId;
			this.effectId = -1;
		}

		public FloatingText(int x, int y, int amount, int riseStep, int effectId, int delay)
		{
			this.delay = delay;
			this.riseStep = (sbyte)riseStep;
			this.x = x;
			this.y = y;
			if (amount > 0)
			{
				this.text = StringResources.GetString226();
			}
			this.text = this.text + amount;
			if (amount == 0)
			{
				this.text = StringResources.GetString5();
			}
			this.image = null;
			this.isPlainText = false;
			this.fontStyle = -1;
			this.eventIconId = -1;
			this.itemIconId = -1;
			this.effectId = effectId;
		}

		public FloatingText(int x, int y, string text, int riseStep, int fontStyle, int delay)
		{
			this.delay = delay;
			this.riseStep = (sbyte)riseStep;
			this.x = x;
			this.y = y;
			this.text = text;
			this.age = 0;
			this.isPlainText = true;
			// Draw uses the highlight font when fontStyle is 0 and the normal font for any other
			// value.
			this.fontStyle = (sbyte)fontStyle;
			this.eventIconId = -1;
			this.itemIconId = -1;
			this.effectId = -1;
		}

		public FloatingText(int x, int y, int delay, short itemId)
		{
			this.delay = delay;
			this.riseStep = -1;
			this.x = x;
			this.y = y;
			this.text = ItemCatalog.GetItem(itemId).Name;
			this.image = null;
			this.itemId = itemId;
			this.isPlainText = false;
			this.fontStyle = -1;
			this.eventIconId = -1;
			this.itemIconId = -1;
			this.effectId = -1;
		}

		/// <summary>
		/// The text keeps the field's initial value, and the sprite is drawn with it.
		/// </summary>
		public FloatingText(int x, int y, int delay, TextureImage image, short spriteId)
		{
			this.delay = delay;
			this.riseStep = -1;
			this.x = x;
			this.y = y;
			this.image = image;
			this.isPlainText = false;
			this.fontStyle = -1;
			this.eventIconId = -1;
			this.itemIconId = -1;
			this.effectId = -1;
			this.spriteId = spriteId;
		}

		/// <summary>
		/// Age advances only once delay reaches zero, so delay 3 holds the label still for three
		/// calls. With riseStep -1, y gains 2 at ages 1 and 2, then loses 1 on each later call.
		/// </summary>
		public void Advance()
		{
			if (this.delay > 0)
			{
				this.delay--;
				return;
			}
			this.age++;
			// The label leaves the effect list at age 41, but this call still moves it once more
			// before returning.
			if (this.age > 40)
			{
				this.image = null;
				GameScreen.Effects.RemoveElement(this);
			}
			if (this.age < 3)
			{
				this.y += -2 * this.riseStep;
				return;
			}
			this.y += this.riseStep;
		}

		public void Draw(GuiPainter painter)
		{
			UnityEngine.GUIUtility.ScaleAroundPivot(UnityEngine.Vector2.one * Controller.Scale, UnityEngine.Vector2.zero);
			if (GameScreen.CurrentScene == PlayScreen.Instance)
			{
				GameScreen.BeginCameraTransform(painter);
			}
			if (this.delay > 0)
			{
				UnityEngine.GUIUtility.ScaleAroundPivot(UnityEngine.Vector2.one / Controller.Scale, UnityEngine.Vector2.zero);
				return;
			}
			if (this.isPlainText)
			{
				if (this.fontStyle == 0)
				{
					Fonts.HighlightFont.DrawString(painter, this.text, this.x, this.y, 2);
				}
				else
				{
					Fonts.NormalFont.DrawString(painter, this.text, this.x, this.y, 2);
				}
			}
			else
			{
				Fonts.NormalFont.DrawString(painter, this.text, this.x, this.y, 2);
				if (this.image == null)
				{
					// Only the first id that is set gets drawn, in this order: eventIconId,
					// itemIconId, effectId, itemId, spriteId. An image given to the constructor
					// takes the place of all of them.
					if (this.eventIconId != -1)
					{
						// Ids below 50 draw frame 7 of that event's effect. Larger ids draw the
						// item icon named by the unit type's PrimaryTarget.
						if (this.eventIconId < 50)
						{
							Events.GetEffect(this.eventIconId).DrawFrame(painter, 7, this.x, this.y - 5, 3);
						}
						else
						{
							UnitTypeData unitType = Events.GetUnitType(this.eventIconId);
							ItemCatalog.DrawIcon(painter, unitType.PrimaryTarget, this.x, this.y - 5, 3);
						}
					}
					else if (this.itemIconId != -1)
					{
						ItemCatalog.DrawIcon(painter, this.itemIconId, this.x, this.y - 5, GuiPainter.AlignCenterX | GuiPainter.AlignBottom);
					}
					else if (this.effectId != -1)
					{
						Events.GetEffect(this.effectId).DrawFrame(painter, 7, this.x, this.y, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
					}
					else if (this.itemId != -1)
					{
						// Centres the item's icon on x and raises it above the text by half its
						// tile height, plus 5, plus one normal-font line height.
						ItemCatalog.GetItem(this.itemId).Draw(painter, this.x - ItemCatalog.GetIconSheet(ItemCatalog.GetItem(this.itemId).IconId).Image.TileWidth() / 2, this.y - ItemCatalog.GetIconSheet(ItemCatalog.GetItem(this.itemId).IconId).Image.TileHeight() / 2 - 5 - Fonts.NormalFont.GetLineHeight(), 0);
					}
					else if (this.spriteId != -1)
					{
						painter.DrawImageAt(PathWalker.LoadSprite(this.spriteId).Image, this.x - PathWalker.LoadSprite(this.spriteId).Image.TileWidth() / 2, this.y - PathWalker.LoadSprite(this.spriteId).Image.TileHeight() / 2, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
					}
				}
				else
				{
					painter.DrawImageAt(this.image, this.x, this.y, GuiPainter.AlignBottom | GuiPainter.AlignCenterX);
				}
			}
			UnityEngine.GUIUtility.ScaleAroundPivot(UnityEngine.Vector2.one / Controller.Scale, UnityEngine.Vector2.zero);
		}

		private int x;

		private int y;

		private int age;

		private int delay;

		private bool isPlainText;

		private TextureImage image;

		private int itemIconId;

		private sbyte riseStep;

		private string text = StringResources.GetString5();

		private int eventIconId = -1;

		private sbyte fontStyle = -1;

		private int effectId = -1;

		private short itemId = -1;

		private short spriteId = -1;
	}
}
