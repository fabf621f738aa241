using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the plug-ins as the example does, on a pendant of its own, and reads what the pendant
/// shows and what the stand-ins print.
/// </summary>
public class PendantTests : IDisposable
{
	private readonly StringWriter m_Output = new StringWriter();
	protected readonly Pendant m_Pendant = new Pendant();

	public PendantTests()
	{
		Console.SetOut(TextWriter.Synchronized(m_Output));
		m_Pendant.Show();
	}

	public void Dispose()
	{
		m_Pendant.Close();
	}

	protected void Start()
	{
		Program.Join(m_Pendant);
		Run();
	}

	/// <summary>
	/// Runs the example's commands, then the posted handlers; returns what was printed since the
	/// last run.
	/// </summary>
	protected string Run(params string[] lines)
	{
		foreach (string line in lines) Program.Execute(m_Pendant, line);
		for (int i = 0; i < 20; i++) Application.DoEvents();
		string printed = m_Output.ToString();
		m_Output.GetStringBuilder().Clear();
		return printed;
	}

	protected static Controller Controller => TpuWindowBaseRobot.GetController();

	/// <summary>The window on the pendant's screen, or null.</summary>
	protected Control Window => m_Pendant.ActiveScreen.Controls.OfType<UserControl>().SingleOrDefault();

	protected static string Lines(params string[] lines)
	{
		return string.Concat(lines.Select(line => line + Environment.NewLine));
	}

	/// <summary>
	/// Runs each command in turn and checks that the indicator then shows the icon paired with it.
	/// </summary>
	protected void AssertShows(string indicator, params string[] commandsAndIcons)
	{
		for (int i = 0; i < commandsAndIcons.Length; i += 2)
		{
			Run(commandsAndIcons[i]);
			Assert.Equal(Icon(commandsAndIcons[i + 1]), Shown(indicator));
		}
	}

	/// <summary>The centre pixel of the indicator's icon, or null without an icon.</summary>
	protected Color? Shown(string indicator)
	{
		Control control = m_Pendant.Indicators.Controls.Cast<Control>().Single(c => c.GetType().Name == indicator);
		return Pixel(control is PictureBox box ? box.Image : ((TpuPictureBox)control).Image);
	}

	protected static Color? Pixel(Image image)
	{
		return image == null ? (Color?)null : ((Bitmap)image).GetPixel(12, 12);
	}

	/// <summary>The centre pixel of an icon file, loaded as the plug-ins load it.</summary>
	protected static Color Icon(string name)
	{
		ImageList list = new ImageList { ImageSize = name.EndsWith("32") ? new Size(32, 32) : new Size(24, 24) };
		list.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + name + ".gif"));
		return ((Bitmap)list.Images[0]).GetPixel(12, 12);
	}
}
