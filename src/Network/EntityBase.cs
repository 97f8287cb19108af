/*
 * Gives entities a shared base: position fields, a set of state constants, direction, target,
 * timestamp, and a list of attached items. Subclasses must implement Activate, Paint and Place,
 * and may override the empty deactivate, erase and animate hooks. RemoveMatching calls Finish on
 * each attached item whose chw equals the given id.
 */
using Core;
using Game;
namespace Network;

public abstract class EntityBase
{
	/// <summary>
	/// This copies Controller.Difficulty once, when the class is initialised. Later changes to
	/// Controller.Difficulty do not show up here.
	/// </summary>
	public static int Difficulty = Controller.Difficulty;

	public int X = 0;

	public int Y = 0;

	public const sbyte StateIdle = 0;

	public const sbyte StateMoving = 1;

	public const sbyte StateAttacking = 2;

	public const sbyte StateDefending = 4;

	public const sbyte StateHurt = 5;

	public const sbyte StateDead = 6;

	public const sbyte StateCasting = 7;

	public const sbyte StateStunned = 8;

	public const sbyte StateFrozen = 9;

	public const sbyte StateRecovering = 10;

	public const sbyte StateFleeing = 11;

	public sbyte Direction = -1;

	public short PosX = 0;

	public short PosY = 0;

	public short Range = 0;

	public short Target = -1;

	public long Timestamp = -1L;

	public ObjectList Items = new ObjectList();

	public abstract void Activate();

	public abstract void Paint(GuiPainter painter);

	public abstract void Place(short x, short y, int valueA, int valueB);

	public virtual void Deactivate()
	{
	}

	public virtual void Erase(GuiPainter painter)
	{
	}

	public virtual void Animate(GuiPainter painter)
	{
	}

	/// <summary>
	/// Every non-null entry in Items must be a StageController, because the cast throws otherwise.
	/// Matching entries are finished, but they stay in the list.
	/// </summary>
	public void RemoveMatching(int id)
	{
		for (int i = 0; i < Items.GetCount(); i++)
		{
			StageController stage = (StageController)Items.GetAt(i);
			if (stage != null && stage.chw == id)
			{
				stage.Finish();
			}
		}
	}
}
