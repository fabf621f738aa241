// Stand-in for the pendant application's controls, windows and screens (the host program can't be
// had here): plain Windows Forms controls with only the members that the plug-ins use.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;
using DRAVEVIO.Robotics.Paint.TPU.Screens;

namespace DRAVEVIO.Robotics.Paint.TPU
{
	using Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;

	public class TpuControlBase : Control
	{
		/// <summary>
		/// The folder of the icons beside the running program's assemblies, ending in a separator.
		/// </summary>
		public static readonly string ResourceFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Icons") + Path.DirectorySeparatorChar;

		public bool Transparent { get; set; }

		public new bool DoubleBuffered
		{
			get => base.DoubleBuffered;
			set => base.DoubleBuffered = value;
		}

		public void TpuInvalidate()
		{
			Invalidate();
		}
	}

	public class TpuWindowBaseRobot : TpuWindowBase
	{
		/// <summary>The one controller this pendant is bound to; set by the pendant.</summary>
		internal static Controller s_Controller;

		public static Controller GetController()
		{
			return s_Controller;
		}

		public static string FormatRobReturnCode(uint code)
		{
			return "Return code 0x" + code.ToString("X8");
		}
	}
}

namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
	public enum BorderFrame
	{
		None
	}

	public class TpuPictureBox : TpuControlBase
	{
		private Image m_Image;

		public Image Image
		{
			get => m_Image;
			set
			{
				m_Image = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (m_Image != null) e.Graphics.DrawImage(m_Image, new Rectangle(Point.Empty, m_Image.Size));
		}
	}

	/// <summary>
	/// Paints its Text in its bounds with Alignment and LineAlignment.
	/// </summary>
	public class TpuLabel : TpuControlBase
	{
		public StringAlignment Alignment { get; set; }
		public StringAlignment LineAlignment { get; set; }
		public BorderFrame BorderFrame { get; set; }

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (StringFormat format = new StringFormat { Alignment = Alignment, LineAlignment = LineAlignment })
			using (Brush brush = new SolidBrush(ForeColor))
			{
				e.Graphics.DrawString(Text, Font, brush, ClientRectangle, format);
			}
		}
	}

	public class TpuScrollableControlBase : TpuLabel
	{
		public enum enumScrollBars
		{
			None
		}

		public enumScrollBars ScrollBars { get; set; }
	}

	public class TpuTextBox : TpuScrollableControlBase
	{
	}

	/// <summary>
	/// A window that the pendant shows on its screen, with its shortcut bar (Menu) below. It is a
	/// component, not a control: its controls stand on a surface that the pendant puts on the screen.
	/// </summary>
	public class TpuWindowBase : Component
	{
		internal readonly UserControl Surface = new UserControl();

		public TpuWindowBase()
		{
			Surface.ParentChanged += delegate
			{
				if (Surface.Parent != null) TpuActivate();
			};
		}

		public int PriorityLevel { get; set; }
		public Control Menu { get; } = new TpuShortcut();
		public object Tag { get; set; }
		public Control.ControlCollection Controls => Surface.Controls;

		public string Name
		{
			get => Surface.Name;
			set => Surface.Name = value;
		}

		public Size Size
		{
			get => Surface.Size;
			set => Surface.Size = value;
		}

		public Color BackColor
		{
			get => Surface.BackColor;
			set => Surface.BackColor = value;
		}

		public Font Font
		{
			get => Surface.Font;
			set => Surface.Font = value;
		}

		public SizeF AutoScaleDimensions
		{
			get => Surface.AutoScaleDimensions;
			set => Surface.AutoScaleDimensions = value;
		}

		public AutoScaleMode AutoScaleMode
		{
			get => Surface.AutoScaleMode;
			set => Surface.AutoScaleMode = value;
		}

		public void SuspendLayout()
		{
			Surface.SuspendLayout();
		}

		public void ResumeLayout(bool performLayout)
		{
			Surface.ResumeLayout(performLayout);
		}

		/// <summary>The icon shows at the left of the window's shortcut bar.</summary>
		public void SetIcon(Image icon)
		{
			Menu.BackgroundImage = icon;
			Menu.BackgroundImageLayout = ImageLayout.None;
		}

		/// <summary>The stand-in pendant offers no way to dismiss a window, so there is nothing to set.</summary>
		public void SetDismissable(bool dismissable)
		{
		}

		public void TpuFinishWindow()
		{
			Surface.Parent?.Controls.Remove(Surface);
			Menu.Parent?.Controls.Remove(Menu);
		}

		/// <summary>Runs when the pendant shows the window.</summary>
		protected virtual void TpuActivate()
		{
		}

		/// <summary>Runs when one of the window's shortcut items is pressed.</summary>
		public virtual void OnTpuCommand(TpuShortcut sender)
		{
		}
	}
}

namespace DRAVEVIO.Robotics.Paint.TPU.Controls.Internal
{
	/// <summary>
	/// A pendant screen. A popup stands at its top, with its text and buttons.
	/// </summary>
	public class TpuGuiBase : UserControl
	{
		public void TpuShowPopup(TpuPopupMessage message)
		{
			string text = message.Text + " [" + message.Buttons + "]";
			Console.WriteLine("popup: " + text);
			Controls.Add(new Label { Text = text, Dock = DockStyle.Top, BorderStyle = BorderStyle.FixedSingle });
		}
	}
}

namespace DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar
{
	/// <summary>
	/// A window's shortcut bar, and each of its items: an item shows its ID, grey while disabled
	/// and framed while selected.
	/// </summary>
	public class TpuShortcut : Control
	{
		private bool m_Selected;

		public string ID => Name;

		public bool Selected
		{
			get => m_Selected;
			set
			{
				m_Selected = value;
				Invalidate();
			}
		}

		/// <summary>The item of that id, added on first use.</summary>
		public TpuShortcut GetItem(string id)
		{
			TpuShortcut item = Controls[id] as TpuShortcut;
			if (item == null)
			{
				item = new TpuShortcut { Name = id, Dock = DockStyle.Right, Width = 110 };
				Controls.Add(item);
			}
			return item;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			TextRenderer.DrawText(e.Graphics, ID, Font, ClientRectangle, Enabled ? ForeColor : Color.Gray);
			if (m_Selected) e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
		}
	}
}

namespace DRAVEVIO.Robotics.Paint.TPU.Screens
{
	[Flags]
	public enum Buttons
	{
		None = 0,
		Ok = 1,
		Yes = 2,
		No = 4
	}

	public class TpuPopupMessage
	{
		/// <summary>The stand-in's popup has no focus to put on a default button.</summary>
		public TpuPopupMessage(string text, Buttons buttons, Buttons defaultButton = Buttons.None)
		{
			Text = text;
			Buttons = buttons;
		}

		public string Text { get; }
		public Buttons Buttons { get; }
	}
}
