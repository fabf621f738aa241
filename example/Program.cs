// The project's start: does the teach pendant's part with the stand-ins from stubs/, loading the
// plug-ins, then hands each command read from standard input to the controller or the pendant.
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.UAS;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Indicators;

public static class Program
{
	[STAThread]
	public static void Main()
	{
		Pendant pendant = new Pendant();
		pendant.Show();
		Join(pendant);
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				pendant.Invoke(new Action(() => Execute(pendant, line)));
			}
			pendant.Invoke(new Action(pendant.Close));
		}) { IsBackground = true }.Start();
		Application.Run(pendant);
	}

	/// <summary>
	/// Creates each plug-in of the plug-in assembly, puts it in the indicator strip and initialises
	/// it; the pendant must be shown, so that its handle exists.
	/// </summary>
	public static void Join(Pendant pendant)
	{
		foreach (Type type in typeof(TpuCtrlControllerMode).Assembly.GetTypes().Where(typeof(ITpuPlugIn).IsAssignableFrom))
		{
			Control plugIn = (Control)Activator.CreateInstance(type);
			plugIn.Size = new Size(24, 24);
			pendant.Indicators.Controls.Add(plugIn);
			((ITpuPlugIn)plugIn).Initialize(pendant);
		}
	}

	public static void Execute(Pendant pendant, string line)
	{
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		Controller controller = TpuWindowBaseRobot.GetController();
		try
		{
			switch (words.Length > 0 ? words[0] : "")
			{
				case "mode":
					controller.SetMode(Parse<ControllerMode>(words[1]), words.Skip(2).Select(word =>
						new AutoConditionRequest(Parse<AutoCondition>(word.Replace(":ack", "")), word.EndsWith(":ack"))).ToArray());
					break;
				case "state":
					controller.SetState(Parse<ControllerState>(words[1]));
					break;
				case "exec":
					controller.Rapid.Tasks.First(task => task.Motion).SetExecutionState(Parse<ExecutionState>(words[1]));
					break;
				case "user":
					controller.UAS.LogIn(words.Length > 1 ? new User(words[1]) : User.None);
					break;
				case "press":
					pendant.Press(words[1]);
					break;
				case "disconnect":
					controller.Disconnect();
					break;
				case "drop":
					controller.DropOffNetwork();
					break;
				default:
					Console.WriteLine("unknown command: " + line);
					break;
			}
		}
		catch (Exception exc) when (exc is ArgumentException || exc is IndexOutOfRangeException)
		{
			Console.WriteLine("unknown or missing value: " + line);
		}
	}

	private static T Parse<T>(string name)
	{
		if (!Enum.IsDefined(typeof(T), name)) throw new ArgumentException(name);
		return (T)Enum.Parse(typeof(T), name);
	}
}
