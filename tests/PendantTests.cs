using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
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

	/// <summary>Runs the example's commands, then the posted handlers; returns what they printed.</summary>
	protected string Run(params string[] lines)
	{
		m_Output.GetStringBuilder().Clear();
		foreach (string line in lines) Program.Execute(m_Pendant, line);
		for (int i = 0; i < 20; i++) Application.DoEvents();
		return m_Output.ToString();
	}

	/// <summary>The centre pixel of the indicator's icon, or null without an icon.</summary>
	protected Color? Shown(string indicator)
	{
		Control control = m_Pendant.Indicators.Controls.Cast<Control>().Single(c => c.GetType().Name == indicator);
		Image image = control is PictureBox box ? box.Image : ((TpuPictureBox)control).Image;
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
