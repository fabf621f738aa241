/*
 * Checks how the mode indicator, the mode-change window and the mastership and restart handling
 * react to the example's text commands. Each class inherits PendantTests, so every test gets a new
 * pendant bound to a new controller. Start joins the plug-ins, Run feeds commands to
 * Program.Execute and pumps the posted handlers, and the checks compare printed lines or icon
 * centre pixels.
 */
using System.Linq;
using System.Threading;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Hardware;
using Xunit;

public class ControllerModeTests : PendantTests
{
	[Fact]
	public void EachPlainModeShowsItsIcon()
	{
		Start();
		AssertShows("TpuCtrlControllerMode", "mode Motors_On", "OperationStateAutoGreen24", "mode Motors_Off", "OperationStateAutoGray24",
			"mode ManualSystemMode", "OperationStateManual24", "mode ManualFullSystemMode", "OperationStateManualFull24",
			"mode MotorsOffInManualFullSystemMode", "OperationStateManualFullGray24", "mode Init", "Init24");
	}

	[Fact]
	public void APendingChangeClearsTheIconAndAPlainModeClosesTheWindow()
	{
		Start();
		// ModeManualFullSpeed is ManualFullSystemMode plus the ActiveModeChange bit, so the change
		// waits: the indicator is expected to show no icon while the window stands.
		Run("mode Motors_On", "mode ModeManualFullSpeed");
		Assert.Null(Shown("TpuCtrlControllerMode"));
		Assert.NotNull(Window);
		// A plain mode, without that bit, is expected to take the window down although nothing was
		// acknowledged.
		Run("mode ManualSystemMode");
		Assert.Null(Window);
	}
}

public class ModeChangeTests : PendantTests
{
	[Fact]
	public void AcknowledgeThenOkAcknowledgesTheConditionsAndTheModeChange()
	{
		Start();
		// Each word ending in ":ack" becomes an acknowledgeable AutoConditionRequest, kept in the
		// order given.
		Assert.Contains("Automatic mode has been selected", Run("mode ModeAuto AutoNormalSpeed:ack AutoRemoveDisabled:ack"));
		// Both presses print together: each condition in request order, with 294912 as
		// Controller.ReturnCodeOk, then the mode change, then the RAPID release.
		Assert.Equal(Lines("acknowledge AutoNormalSpeed Accepted: 294912", "acknowledge AutoRemoveDisabled Accepted: 294912",
			"acknowledge mode change: 294912", "RAPID: mastership released"), Run("press Acknowledge", "press OK"));
		Assert.Null(Window);
		// Clearing the bit leaves Motors_Off, whose grey icon returns.
		Assert.Equal(Icon("OperationStateAutoGray24"), Shown("TpuCtrlControllerMode"));
	}

	[Fact]
	public void TheWindowShowsTheHeaderAndIconOfTheModeAndALinePerCondition()
	{
		Start();
		string shown = Run("mode ModeManualFullSpeed");
		Assert.Contains(Lines("Manual full speed mode has been selected",
			"Select OK to acknowledge the change of operating mode\n\nTo cancel, switch back to MANUAL"), shown);
		Assert.Equal(Icon("ModeManualFullSpeed32"), HeaderIcon());

		Assert.Contains("Automatic mode has been selected", Run("mode ModeAuto"));
		Assert.Equal(Icon("ModeAuto32"), HeaderIcon());

		// Motors_On plus the bit (0x102) has no enum name, so Parse would reject it as a command;
		// it is set directly and expected to get the generic header.
		Controller.SetMode(ControllerMode.Motors_On | ControllerMode.ActiveModeChange);
		Assert.Contains("Operating mode is changed", Run());
		Assert.Equal(Icon("Warning32"), HeaderIcon());

		// With conditions present the header icon is the warning icon, not ModeAuto32;
		// AutoMoveToMainPerm, without ":ack", still gets its line.
		shown = Run("mode ModeAuto AutoRemoveSimulatedSignals:ack AutoMoveToMainPerm");
		Assert.Contains("Simulation of signals will be removed\nProgram execution will not start at main\n\n" +
			"First select Acknowledge and then OK\n\nTo cancel, switch back to MANUAL", shown);
		Assert.Equal(Icon("Warning32"), HeaderIcon());
	}

	[Fact]
	public void OkStaysDisabledUntilAcknowledgeWhileConditionsArePending()
	{
		Start();
		Run("mode ModeAuto AutoNormalSpeed:ack");
		// Press ignores a disabled item, so nothing is acknowledged and the window stays.
		Assert.DoesNotContain("acknowledge", Run("press OK"));
		Assert.NotNull(Window);
		Run("mode ModeManualFullSpeed");
		Assert.Contains("acknowledge mode change: 294912", Run("press OK"));
	}

	[Fact]
	public void ARefusedAcknowledgementWarnsAndTheOthersAreStillSent()
	{
		Start();
		// AutoRemoveDisabled lacks ":ack", so it is refused and shown as "Return code 0xC0048000",
		// yet the other acknowledgements still follow.
		Run("mode ModeAuto AutoRemoveDisabled AutoNormalSpeed:ack", "press Acknowledge");
		Assert.Equal(Lines("acknowledge AutoRemoveDisabled Accepted: " + Controller.ReturnCodeRefused,
			"Warning: " + TpuWindowBaseRobot.FormatRobReturnCode(Controller.ReturnCodeRefused),
			"acknowledge AutoNormalSpeed Accepted: 294912", "acknowledge mode change: 294912", "RAPID: mastership released"), Run("press OK"));
	}

	private System.Drawing.Color? HeaderIcon()
	{
		// Single throws unless the window holds exactly one TpuPictureBox.
		return Pixel(Window.Controls.OfType<TpuPictureBox>().Single().Image);
	}
}

public class WriteAccessTests : PendantTests
{
	[Fact]
	public void MastershipIsHeldInTheManualModesAndALogInThereRequestsIt()
	{
		Start();
		Assert.Equal(Lines("RAPID: mastership requested"), Run("mode ManualSystemMode"));
		Assert.Equal(Lines("RAPID: mastership released"), Run("mode Motors_On"));
		Assert.Equal(Lines("RAPID: mastership requested"), Run("mode ManualFullSystemMode"));
		// A log-in while in a manual mode requests both RAPID and Configuration.
		Assert.Equal(Lines("RAPID: mastership requested", "Configuration: mastership requested"), Run("user operator"));
	}

	[Fact]
	public void NoUserOrALogInInAnAutomaticModeRequestsNoMastership()
	{
		Start();
		Run("mode ManualSystemMode");
		// "user" without a name logs in User.None.
		Assert.Equal("", Run("user"));
		Run("mode Motors_Off");
		Assert.Equal("", Run("user operator"));
	}
}

public class ControllerLostTests : PendantTests
{
	[Fact]
	public void ALostConnectionOrADropOffTheNetworkRestartsThePendant()
	{
		Start();
		Hardware hardware = (Hardware)m_Pendant.Hardware;
		Run("drop");
		Assert.Equal(1, hardware.Resets);
		// The drop restarts at once; the disconnect shows the popup but restarts only after a
		// delay, which the sleep waits out.
		Assert.Contains("popup: Communication with the controller is lost, restarting [None]", Run("disconnect"));
		Assert.Equal(1, hardware.Resets);
		Thread.Sleep(5500);
		Assert.Equal(2, hardware.Resets);
	}

	[Fact]
	public void AnotherControllerDroppingRestartsNothing()
	{
		Start();
		// This controller has another GUID than the pendant's, so its drop must be ignored.
		new Controller().DropOffNetwork();
		Assert.Equal(0, ((Hardware)m_Pendant.Hardware).Resets);
	}
}
