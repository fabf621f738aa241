// Stand-in for the teach pendant application (the host program can't be had here): one plain form
// with a strip for the indicators, the active screen, and the shortcut bar of the window it shows.
// It prints the texts of each window it shows and each message; Press is the operator's finger.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Controls.Internal;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;

namespace DRAVEVIO.Robotics.Paint.TPU
{
	public interface ITpuPlugIn
	{
		void Initialize(ITpuApplication iTpuApplication);
	}

	public enum enumIndicatorType
	{
		Warning
	}

	public interface ITpuApplication
	{
		object Hardware { get; }
		Control ActiveScreen { get; }
		Resources.Resources LoadResources(object owner);
		void TpuShow(TpuWindowBase window);
		void TpuShowMessage(string message, enumIndicatorType type);
	}

	public class Pendant : Form, ITpuApplication
	{
		private readonly TpuGuiBase m_Screen = new TpuGuiBase { Dock = DockStyle.Fill };
		private TpuWindowBase m_Window;

		/// <summary>
		/// Binds the pendant to a controller of its own, or to none while it isn't connected.
		/// </summary>
		public Pendant(bool connected = true)
		{
			TpuWindowBaseRobot.s_Controller = connected ? new Paint.Controller.IRC5.Controller() : null;
			Text = "Teach pendant";
			ClientSize = new Size(400, 300);
			Controls.Add(m_Screen);
			Controls.Add(Indicators);
		}

		public FlowLayoutPanel Indicators { get; } = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
		public object Hardware { get; } = new TPU.Hardware.Hardware();
		public Control ActiveScreen => m_Screen;

		public Resources.Resources LoadResources(object owner)
		{
			return ResourceManager.Instance.LoadResources(owner);
		}

		public void TpuShow(TpuWindowBase window)
		{
			m_Window = window;
			window.Surface.Dock = DockStyle.Fill;
			m_Screen.Controls.Add(window.Surface);
			window.Surface.BringToFront();
			window.Menu.Dock = DockStyle.Bottom;
			window.Menu.Height = 30;
			Controls.Add(window.Menu);
			foreach (Control control in window.Controls)
			{
				if (control.Text != "") Console.WriteLine(control.Text);
			}
		}

		public void TpuShowMessage(string message, enumIndicatorType type)
		{
			Console.WriteLine(type + ": " + message);
		}

		/// <summary>
		/// Presses the shortcut item of that id in the bar of the window shown; a hidden or disabled
		/// item does nothing.
		/// </summary>
		public void Press(string id)
		{
			TpuShortcut item = m_Window?.Menu.Parent == this ? m_Window.Menu.Controls[id] as TpuShortcut : null;
			if (item != null && item.Visible && item.Enabled) m_Window.OnTpuCommand(item);
		}
	}
}

namespace DRAVEVIO.Robotics.Paint.TPU.Hardware
{
	public class Hardware
	{
		private int m_Resets;

		public int Resets => m_Resets;

		/// <summary>Restarts the pendant: the stand-in says so and counts it.</summary>
		public void Reset()
		{
			Interlocked.Increment(ref m_Resets);
			Console.WriteLine("pendant restarts");
		}
	}
}
