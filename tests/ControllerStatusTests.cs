/*
 * Checks the status and execution-state indicators against state and exec commands. Icons are told
 * apart only by their centre pixel, so each expected icon is loaded from its file and compared at
 * that one point.
 */
using System;
using System.Linq;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Indicators;
using Xunit;

public class ControllerStatusTests : PendantTests
{
	[Fact]
	public void TheStatesShowTheirIconsAndWithMotorsOnTheMotionTaskPicksIt()
	{
		Start();
		// Before MotorsOn, exec changes leave Unknown24; with motors on, the motion task's state
		// picks PlayGreen24 or StopGreen24.
		AssertShows("TpuCtrlControllerStatus", "state EmergencyStop", "EmyStop24", "state EmergencyStopReset", "EmyStopNotAck24",
			"state AutoStopped", "ChainBroken24", "state RapidStopped", "StopGray24", "state AutoForbidden", "Forbidden24",
			"state Init", "Init24", "state Unknown", "Unknown24",
			"exec Running", "Unknown24", "state MotorsOn", "PlayGreen24", "exec Stopped", "StopGreen24");
	}

	[Fact]
	public void AutoForbiddenShowsThePopupWithOkYesAndNo()
	{
		Start();
		// The bracketed list is the Buttons flags' names.
		Assert.Contains("popup: The controller has gone to system failure [Ok, Yes, No]", Run("state AutoForbidden"));
	}

	[Fact]
	public void AStateNotListedKeepsTheLastIcon()
	{
		Start();
		// Auto is not mapped in this indicator, so Init24 stays.
		AssertShows("TpuCtrlControllerStatus", "state Init", "Init24", "state Auto", "Init24");
	}
}

public class ExecutionStateTests : PendantTests
{
	[Fact]
	public void TheMotionTaskStateAtStartAndItsChangesAreShown()
	{
		// The state is set before Start, so it must be read at initialisation, as no later event
		// reports it.
		Run("exec Running");
		Start();
		Assert.Equal(Icon("PlayGreen24"), Shown("TpuCtrlExecutionState"));
		AssertShows("TpuCtrlExecutionState", "exec Stopped", "StopGreen24", "exec Empty", "StopGreen24",
			"exec Unknown", "StopGreen24", "exec Running", "PlayGreen24");
	}

	[Fact]
	public void ATaskWithoutMotionChangesNoIcon()
	{
		Start();
		Run("state MotorsOn");
		// exec only reaches the motion task, so the other task is set directly.
		Controller.Rapid.Tasks.First(task => !task.Motion).SetExecutionState(ExecutionState.Running);
		Run();
		Assert.Equal(Icon("StopGreen24"), Shown("TpuCtrlExecutionState"));
		Assert.Equal(Icon("StopGreen24"), Shown("TpuCtrlControllerStatus"));
	}

	[Fact]
	public void WithoutAControllerItStartsWithNoIcon()
	{
		using (Pendant pendant = new Pendant(false))
		{
			pendant.Show();
			// Passing true lets a non-public constructor be used; with false the pendant has no
			// controller.
			ITpuPlugIn plugIn = (ITpuPlugIn)Activator.CreateInstance(typeof(TpuCtrlControllerMode).Assembly.GetType("DRAVEVIO.Robotics.Paint.TPU.Indicators.TpuCtrlExecutionState"), true);
			plugIn.Initialize(pendant);
			Assert.Null(((TpuPictureBox)plugIn).Image);
		}
	}
}
