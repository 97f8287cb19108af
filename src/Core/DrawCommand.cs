/*
 * Holds a labelled command whose Invoke hands control to the first target it was built with. The
 * order is a reset-style callback, then a message sink fed the modal screen's text input, then a
 * layout controller given Code and Argument, then the active modal, and finally the current scene.
 * Each constructor fills only the fields its target needs.
 */
namespace Core
{
	public class DrawCommand
	{
		public string Label;
		public IResettable Callback;
		public IMessageSink ObjectAction;
		public sbyte Code, Argument, Flags;
		public bool IsVisible;
		public Controller Layout;
		/// <summary>
		/// The offsets stay -1 unless one of the two offset constructors supplies them.
		/// </summary>
		public int OffsetX = -1;
		public int OffsetY = -1;

		public DrawCommand ()
		{
		}

		public DrawCommand (string label, IResettable callback)
		{
			Label = label;
			Callback = callback;
		}

		public DrawCommand (string label, IMessageSink action)
		{
			Label = label;
			ObjectAction = action;
		}

		/// <summary>
		/// Code and Argument are narrowed to sbyte, so in the default unchecked context only the
		/// low 8 bits survive; for example, 200 is stored as -56.
		/// </summary>
		public DrawCommand (string label, int code)
		{
			Label = label;
			Code = (sbyte) code;
		}

		public DrawCommand (string label, int code, Controller layout)
		{
			Label = label;
			Code = (sbyte) code;
			Layout = layout;
		}

		public DrawCommand (string label, int code, int argument)
		{
			Label = label;
			Code = (sbyte) code;
			Argument = (sbyte) argument;
		}

		public DrawCommand (string label, int code, int argument, Controller layout)
		{
			Label = label;
			Code = (sbyte) code;
			Layout = layout;
			Argument = (sbyte) argument;
		}

		public DrawCommand (string label, int code, int offsetX, int offsetY)
		{
			Label = label;
			Code = (sbyte) code;
			OffsetX = offsetX;
			OffsetY = offsetY;
		}

		/// <summary>
		/// Only one target runs, because each branch returns. The active modal takes the code
		/// before the scene does, so a scene never sees a command while a modal is open.
		/// </summary>
		public void Invoke ()
		{
			if (this.Callback != null)
			{
				this.Callback.Execute();
				return;
			}
			if (this.ObjectAction != null)
			{
				// The sink receives the text currently typed into the modal screen's text input,
				// not any text held by this command.
				this.ObjectAction.Invoke(GameScreen.ModalScreen.TextInput.GetText());
				return;
			}
			if (this.Layout != null)
			{
				this.Layout.OnPointer(this.Code, this.Argument);
				return;
			}
			if (GameScreen.ActiveModal != null)
			{
				GameScreen.ActiveModal.OnCommand(this.Code);
				return;
			}
			GameScreen.CurrentScene.OnCommand(this.Code);
		}

		public DrawCommand (string label, IResettable callback, int offsetX, int offsetY)
		{
			Label = label;
			Callback = callback;
			OffsetX = offsetX;
			OffsetY = offsetY;
		}

		public virtual void Execute ()
		{
		}

		public virtual void Render (GuiPainter painter, int x, int y)
		{
		}
	}
}
