using Xunit;

public class OperatingStateTests : PendantTests
{
	[Fact]
	public void TheStatesShowTheirIcons()
	{
		Start();
		string[,] icons =
		{
			{ "Emergency", "EmyStop24" }, { "ActiveEmergency", "ChainBroken24" }, { "Estop", "EmyStopNotAck24" },
			{ "SGresetReq", "StopGray24" }, { "SafetyGuard", "StopGreen24" }, { "Auto", "Init24" },
			{ "Init", "Forbidden24" }, { "Unknown", "Unknown24" }
		};
		for (int i = 0; i < icons.GetLength(0); i++)
		{
			Run("state " + icons[i, 0]);
			Assert.Equal(Icon(icons[i, 1]), Shown("TpuCtrlOperatingState"));
		}
	}
}
