// Stand-in for the robot controller (a device that can't be had here). In place of the keyswitch,
// the stop circuits, the program, the user log-in and the network it has a few public calls
// (SetMode, SetState, Disconnect, DropOffNetwork, Task.SetExecutionState, UAS.LogIn); each raises
// the event that the controller would, on the caller's thread. It prints mastership requests and
// releases and each acknowledgement with its return code.
using System;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Transport.RC;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.UAS;

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5
{
	public delegate void Handler();
	public delegate void Handler<T>(T value);
	public delegate void Handler<T1, T2>(T1 sender, T2 value);
	public delegate void Handler<T1, T2, T3>(T1 sender, T2 value1, T3 value2);

	public enum ControllerMode
	{
		Init = 0,
		Motors_Off = 1,
		Motors_On = 2,
		ManualSystemMode = 3,
		ManualFullSystemMode = 4,
		MotorsOffInManualFullSystemMode = 5,
		/// <summary>Set on top of the new mode while the change waits for the operator.</summary>
		ActiveModeChange = 0x100,
		ModeAuto = Motors_Off | ActiveModeChange,
		ModeManualFullSpeed = ManualFullSystemMode | ActiveModeChange
	}

	public enum ControllerState
	{
		Unknown,
		Init,
		Auto,
		MotorsOn,
		Emergency,
		ActiveEmergency,
		Estop,
		SGresetReq,
		SafetyGuard,
		EmergencyStop,
		EmergencyStopReset,
		AutoStopped,
		RapidStopped,
		AutoForbidden
	}

	public enum AutoCondition
	{
		AutoRemoveDisabled,
		AutoRemoveSimulatedSignals,
		AutoMoveToMainPerm,
		AutoNormalSpeed,
		AutoStartPermanent,
		AutoStartTasks
	}

	public enum AutoConditionAcknowledge
	{
		Accepted
	}

	public class AutoConditionRequest
	{
		public AutoConditionRequest(AutoCondition autoCondition, bool acknowledgeable)
		{
			AutoCondition = autoCondition;
			Acknowledgeable = acknowledgeable;
		}

		public AutoCondition AutoCondition { get; }
		public bool Acknowledgeable { get; }
	}

	/// <summary>
	/// A part of the controller that one client at a time may write to.
	/// </summary>
	public class MastershipDomain
	{
		private readonly string m_Name;

		public MastershipDomain(string name)
		{
			m_Name = name;
		}

		public void RequestMaster()
		{
			Console.WriteLine(m_Name + ": mastership requested");
		}

		public void ReleaseMaster()
		{
			Console.WriteLine(m_Name + ": mastership released");
		}
	}

	public class Controller
	{
		private const uint ReturnCodeOk = 294912;
		public const uint ReturnCodeRefused = 0xC0048000;

		private AutoConditionRequest[] m_Requests = new AutoConditionRequest[0];

		public event Handler<Controller, ControllerMode, AutoConditionRequest[]> ModeChanged;
		public event Handler<Controller, ControllerState> StateChanged;
		public event Handler<Controller, bool> ConnectionChanged;

		public Controller()
		{
			UAS = new UserAuthorization(this);
		}

		public ControllerMode Mode { get; private set; }
		public ControllerState State { get; private set; }
		public DateTime Time => DateTime.Now;
		public Guid GUID { get; } = Guid.NewGuid();
		public RapidDomain Rapid { get; } = new RapidDomain();
		public MastershipDomain Configuration { get; } = new MastershipDomain("Configuration");
		public UserAuthorization UAS { get; }

		/// <summary>
		/// The keyswitch: a mode with the ActiveModeChange bit waits for AcknowledgeModeChange, with
		/// the auto-condition requests that come with it.
		/// </summary>
		public void SetMode(ControllerMode mode, params AutoConditionRequest[] requests)
		{
			Mode = mode;
			m_Requests = requests;
			ModeChanged?.Invoke(this, mode, requests);
		}

		public void SetState(ControllerState state)
		{
			State = state;
			StateChanged?.Invoke(this, state);
		}

		public void Disconnect()
		{
			ConnectionChanged?.Invoke(this, false);
		}

		public void DropOffNetwork()
		{
			Scanner.Drop(this);
		}

		public uint AcknowledgeAutoCondition(AutoConditionRequest request, AutoConditionAcknowledge acknowledge)
		{
			uint code = Array.IndexOf(m_Requests, request) >= 0 && request.Acknowledgeable ? ReturnCodeOk : ReturnCodeRefused;
			Console.WriteLine("acknowledge " + request.AutoCondition + " " + acknowledge + ": " + code);
			return code;
		}

		/// <summary>
		/// Ends a pending mode change: the mode loses its ActiveModeChange bit.
		/// </summary>
		public uint AcknowledgeModeChange()
		{
			bool pending = (Mode & ControllerMode.ActiveModeChange) != 0;
			Console.WriteLine("acknowledge mode change: " + (pending ? ReturnCodeOk : ReturnCodeRefused));
			if (!pending) return ReturnCodeRefused;
			SetMode(Mode & ~ControllerMode.ActiveModeChange);
			return ReturnCodeOk;
		}
	}
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid
{
	public enum ExecutionState
	{
		Unknown,
		Stopped,
		Empty,
		Running
	}

	public class Task
	{
		public event Handler<Task, ExecutionState> ExecutionStateChanged;

		public Task(bool motion)
		{
			Motion = motion;
		}

		public bool Motion { get; }
		public ExecutionState ExecutionState { get; private set; }

		public void SetExecutionState(ExecutionState state)
		{
			ExecutionState = state;
			ExecutionStateChanged?.Invoke(this, state);
		}
	}

	public class RapidDomain : MastershipDomain
	{
		public RapidDomain() : base("RAPID")
		{
		}

		/// <summary>A task without motion, then the motion task.</summary>
		public Task[] Tasks { get; } = { new Task(false), new Task(true) };
	}
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.UAS
{
	public class User
	{
		public static readonly User None = new User("");

		public User(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public class UserAuthorization
	{
		private readonly Controller m_Controller;

		public event Handler<Controller, User> UserChanged;

		internal UserAuthorization(Controller controller)
		{
			m_Controller = controller;
		}

		public void LogIn(User user)
		{
			UserChanged?.Invoke(m_Controller, user);
		}
	}
}

namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Transport.RC
{
	public class ControllerInfo
	{
		internal ControllerInfo(Controller controller)
		{
			GUID = controller.GUID;
			RawValue = "GUID=" + controller.GUID;
		}

		public Guid GUID { get; }
		public string RawValue { get; }
	}

	/// <summary>
	/// Watches the network once Scan has run, and reports each controller that drops off it.
	/// </summary>
	public class Scanner
	{
		private static event Handler<ControllerInfo> Dropped;

		public event Handler<ControllerInfo> DroppedController;

		public void Scan()
		{
			Dropped += info => DroppedController?.Invoke(info);
		}

		internal static void Drop(Controller controller)
		{
			Dropped?.Invoke(new ControllerInfo(controller));
		}
	}
}
