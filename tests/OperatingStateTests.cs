/*
 * Checks that the operating-state indicator maps each controller state to its icon and keeps the
 * last icon for an unlisted state.
 */
using Xunit;

public class OperatingStateTests : PendantTests
{
	[Fact]
	public void TheStatesShowTheirIcons()
	{
		Start();
		AssertShows("TpuCtrlOperatingState", "state Emergency", "EmyStop24", "state ActiveEmergency", "ChainBroken24",
			"state Estop", "EmyStopNotAck24", "state SGresetReq", "StopGray24", "state SafetyGuard", "StopGreen24",
			"state Auto", "Forbidden24", "state Init", "Init24", "state Unknown", "Unknown24");
	}

	[Fact]
	public void AStateNotListedKeepsTheLastIcon()
	{
		Start();
		AssertShows("TpuCtrlOperatingState", "state Emergency", "EmyStop24", "state MotorsOn", "EmyStop24");
	}
}
