/*
 * Shows the controller's operating mode as a 24-pixel icon, keeps the panel clock in step with the
 * controller, and reacts when the controller is lost. Controller events arrive on other threads
 * and are posted to the UI thread with BeginInvoke before any control is touched. A mode change
 * carrying the ActiveModeChange flag opens a non-dismissable TpuWndModeChanged dialog. When that
 * dialog closes with Ok, the pending auto conditions and the mode change are acknowledged to the
 * controller. A dropped connection, or a scanner report that this controller vanished, ends in a
 * hardware Reset of the panel.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;

using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Resources;

using DRAVEVIO.Robotics.Paint.TPU.Screens;

using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.UAS;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Transport.RC;

namespace DRAVEVIO.Robotics.Paint.TPU.Indicators
{
	using Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;

	public class TpuCtrlControllerMode : DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox, ITpuPlugIn
	{
		#region attributes
		ITpuApplication m_iTpuApplication;
		
		/// <summary>
		/// The numeric values are positions in _imageList, so this member order must match the
		/// order in which FillImageList adds bitmaps; reordering either side shows the wrong icon.
		/// </summary>
		public enum ImageIndex
		{
			OperationStateInit = 0,
			OperationStateUnknown,
			OperationStateAutoGray,
			OperationStateAutoGreen,
			OperationStateManual,
			OperationStateManualFullGray,
			OperationStateManualFull
		}

		/// <summary>
		/// The acknowledge calls in _tpuWndModeChanged_Closed treat this code as success; any other
		/// value is formatted and shown as a warning.
		/// </summary>
		private const uint ReturnCodeOk = 294912;

		private DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller _controller;
		private TpuWndModeChanged _tpuWndModeChanged;
		private ImageList _imageList;
		private System.Windows.Forms.Timer _timer;
		private DRAVEVIO.Robotics.Paint.Resources.Resources _resources;
		private Thread _threadUpdateClock = null;
		private Scanner _scanner;
		#endregion

		#region methods

		[DllImport("CoreDll.dll")]
		private static extern bool SetSystemTime(SYSTEMTIME lpSystemTime);

		[DllImport("CoreDll.dll")]
		private static extern bool SetLocalTime(SYSTEMTIME lpSystemTime);

		#region constructors & destructors
		/// <summary>
		/// InitializeComponent runs first, so the 30-second clock timer is already running before
		/// Initialize supplies a controller. The dialog is created once and reused for every mode
		/// change, and its Closed handler is wired only here.
		/// </summary>
		public TpuCtrlControllerMode()
		{
			InitializeComponent();
			try
			{
				m_iTpuApplication = null;
				this.Transparent=true;

				// create TpuWndModeChanged object
				_tpuWndModeChanged = new TpuWndModeChanged();
				_tpuWndModeChanged.SetDismissable(false);
				_tpuWndModeChanged.Closed += new EventHandler(_tpuWndModeChanged_Closed);
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}
		#endregion

		#region initialisation
		/// <summary>
		/// The image list is filled before any handler can call SetImage, and a null controller
		/// throws before any event is subscribed. The first clock sync runs on a background thread.
		/// If a subscription throws, the error is only logged and the subscriptions after it are
		/// not made.
		/// </summary>
		void ITpuPlugIn.Initialize(ITpuApplication iTpuApplication)
		{
			m_iTpuApplication = iTpuApplication;

			FillImageList();
			_controller = TpuWindowBaseRobot.GetController();

			if(_controller == null)
			{
				throw new Exception(this.GetType().ToString() + "::ITpuPlugIn.Initialize(...):_controller == null");
			}

			_resources = iTpuApplication.LoadResources(this);

			// Set time
			Thread thread = new Thread(new ThreadStart(this.SetTime));
			thread.IsBackground = true;
			thread.Start();

			try
			{
				// event handling
				_controller.ModeChanged += new Handler<DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller,ControllerMode,AutoConditionRequest[]>(_controller_ModeChanged);
				_controller.ConnectionChanged += new Handler<Controller,bool>(_controller_ConnectionChanged);
				_controller.UAS.UserChanged += new Handler<Controller,User>(UAS_UserChanged);

				_scanner = new Scanner();
				_scanner.Scan();
				_scanner.DroppedController += new Handler<ControllerInfo>(_scanner_DroppedController);
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}
		#endregion

		#region UAS commands
		/// <summary>
		/// A named user logging in during either manual mode triggers a mastership request for both
		/// RAPID and configuration. A change to User.None, or any change in automatic mode, does
		/// nothing.
		/// </summary>
		private void UAS_UserChanged(Controller sender, User value)
		{
			if (this._controller.Mode == ControllerMode.ManualSystemMode ||
				this._controller.Mode == ControllerMode.ManualFullSystemMode)
			{
				if (value.Name != User.None.Name)
				{
					try
					{
						sender.Rapid.RequestMaster();
						sender.Configuration.RequestMaster();
					}
					catch (Exception exc)
					{
						Log.Exception(exc);
					}
				}
			}
		}
		/// <summary>
		/// Only a dropped controller whose GUID equals this panel's controller triggers the
		/// hardware Reset; other drops are just logged.
		/// </summary>
		private void _scanner_DroppedController(ControllerInfo sender)
		{
			try
			{
				Log.Msg(Log.Severity.Debug, this.GetType().ToString() + "::_scanner_DroppedController: " + sender.RawValue);
				if(sender.GUID.Equals(_controller.GUID))
				{
					Log.Msg(Log.Severity.Debug, this.GetType().ToString() + "::_scanner_DroppedController: sender.GUID=" + sender.GUID + "_controller.GUID=" + _controller.GUID);
					try
					{
						(this.m_iTpuApplication.Hardware as Hardware.Hardware).Reset();
					}
					catch (Exception exc)
					{
						Log.Exception(exc);
					}
				}
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Re-posts itself to the UI thread when called from another thread. Only a false value
		/// acts, and nothing happens when no application is set. The restart thread starts before
		/// the popup is shown, so the countdown runs while the message is on screen.
		/// </summary>
		private void _controller_ConnectionChanged(Controller sender, bool value)
		{
			if(this.InvokeRequired)
			{
				Handler<Controller,bool> deleg = new Handler<Controller,bool>(_controller_ConnectionChanged);
				this.BeginInvoke(deleg, new object[]{sender,value});
				return;
			}

			try
			{
				if(value == false)
				{
                    Log.Msg(Log.Severity.Info, "Contoller disconnected or restarted. Restarting TPU");
					if(this.m_iTpuApplication == null) return;
					// Restart of the TPU must not be done on the EVEN thread
					Thread thread = new Thread(new ThreadStart(this.RestartTPU));
					thread.Start();

					Bitmap img = new Bitmap(ResourceFolder + "Error24.gif");
					if(img != null)
						((Controls.Internal.TpuGuiBase)m_iTpuApplication.ActiveScreen).TpuShowPopup(new TpuPopupMessage(GetString("CommunicationLostRestarting"), Buttons.None, Buttons.None));
					else
						((Controls.Internal.TpuGuiBase)m_iTpuApplication.ActiveScreen).TpuShowPopup(new TpuPopupMessage(GetString("CommunicationLostRestarting"), Buttons.None, Buttons.None));
				}
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}
		/// <summary>
		/// Sleeps 5000 ms and then resets, so the reset comes about five seconds after the
		/// CommunicationLostRestarting popup is requested; the UI thread stays free meanwhile.
		/// </summary>
		private void RestartTPU()
		{
			// Timeformat is milliseconds
			Thread.Sleep(5000);
            try
            {
                (this.m_iTpuApplication.Hardware as Hardware.Hardware).Reset();
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
            }
		}

		/// <summary>
		/// RAPID mastership is requested in both manual modes and released in every other mode. A
		/// failure is only logged, so the icon still updates. A mode without a case clears the
		/// image.
		/// </summary>
		private void _controller_ModeChanged(Controller sender, ControllerMode value1, AutoConditionRequest[] value2)
		{
			try
			{
				if(this.InvokeRequired)
				{
					Handler<Controller,ControllerMode, AutoConditionRequest[]> deleg = new Handler<Controller,ControllerMode, AutoConditionRequest[]>(_controller_ModeChanged);
					this.BeginInvoke(deleg, new object[]{sender,value1,value2});
					return;
				}
				try
				{
					if((value1 == ControllerMode.ManualSystemMode) || 
						(value1 ==  ControllerMode.ManualFullSystemMode))
					{
						sender.Rapid.RequestMaster();
					}
					else 
					{
						sender.Rapid.ReleaseMaster();
					}
				}
				catch (Exception exc)
				{
					Log.Exception(exc);
				}

				switch(value1)
				{
					case ControllerMode.Init:
						SetImage(ImageIndex.OperationStateInit);
						break;
					case ControllerMode.ManualSystemMode:
						SetImage(ImageIndex.OperationStateManual);
						break;
					case ControllerMode.Motors_Off:
						SetImage(ImageIndex.OperationStateAutoGray);
						break;
					case ControllerMode.Motors_On:
						SetImage(ImageIndex.OperationStateAutoGreen);
						break;
					case ControllerMode.ManualFullSystemMode:
						SetImage(ImageIndex.OperationStateManualFull);
						break;
					case ControllerMode.MotorsOffInManualFullSystemMode:
						SetImage(ImageIndex.OperationStateManualFullGray);
						break;
					default:
						this.Image = null;
						break;
				}
				// When the ActiveModeChange bit is set, any open dialog is finished, then refilled
				// with the new mode and its condition requests and shown. When the bit is clear, a
				// dialog left from an earlier change is closed.
				if((value1 & ControllerMode.ActiveModeChange) != 0)
				{
					_tpuWndModeChanged.TpuFinishWindow();
					_tpuWndModeChanged.SetModeChanged(sender, value1, value2);
					_tpuWndModeChanged.SetDismissable(false);
					if(m_iTpuApplication != null)
                        m_iTpuApplication.TpuShow(_tpuWndModeChanged);
				}
				else
				{
					_tpuWndModeChanged.TpuFinishWindow();
				}
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}
		/// <summary>
		/// Acts only when the dialog closed with Ok. Each condition in the dialog's Tag is accepted
		/// in turn; a failing code shows a warning but the loop continues. The mode change is
		/// acknowledged afterwards even if some conditions failed.
		/// </summary>
		private void _tpuWndModeChanged_Closed(object sender, EventArgs e)
		{
			try
			{
				if(this.InvokeRequired)
				{
					EventHandler deleg = new EventHandler(_tpuWndModeChanged_Closed);
					this.BeginInvoke(deleg, new object[]{sender, e});
					return;
				}

                TpuWndModeChanged wnd = sender as TpuWndModeChanged;

                if (wnd != null && wnd.DlgResult == Buttons.Ok)
                {
                    // Acknowledge conditions the user has a chance to deny
                    AutoConditionRequest[] conditions = wnd.Tag as AutoConditionRequest[];

                    if (conditions != null && conditions.Length > 0)
                    {
                        for (int i = 0; i < conditions.Length; i++)
                        {
                            uint ret = _controller.AcknowledgeAutoCondition(conditions[i], AutoConditionAcknowledge.Accepted);
                            if (ret != ReturnCodeOk)
                            {
                                m_iTpuApplication.TpuShowMessage(TpuWindowBaseRobot.FormatRobReturnCode(ret), enumIndicatorType.Warning);
                            }
                        }
                    }

                    uint rc = _controller.AcknowledgeModeChange();
                    if (rc != ReturnCodeOk)
                    {
                        m_iTpuApplication.TpuShowMessage(TpuWindowBaseRobot.FormatRobReturnCode(rc), enumIndicatorType.Warning);
                    }
                }
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}
		#endregion

		#region image and resources
		/// <summary>
		/// An index beyond the loaded images keeps the current image but still repaints. Errors
		/// from GetImage are logged here and not passed on.
		/// </summary>
		private void SetImage(ImageIndex imageIndex)
		{
			try
			{
				if(this._imageList == null) return;
				if((int)imageIndex >= 0 && (int)imageIndex < this._imageList.Images.Count)
				{
					this.Image = this.GetImage(imageIndex);
				}
				this.TpuInvalidate();
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}

		/// <summary>
		/// Both failure cases throw, and the catch wraps them again, so callers get an Exception
		/// whose message is the full text of the original one.
		/// </summary>
		private Image GetImage(ImageIndex imageIndex)
		{
			try
			{
				if(this._imageList == null)
				{
					throw new Exception("_imageList == null");
				}
				if((int)imageIndex >= 0 && (int)imageIndex < this._imageList.Images.Count)
				{
					return this._imageList.Images[(int)imageIndex];
				}
				throw new Exception("Index:" + imageIndex.ToString() + " out of bounds.");
			}
			catch (Exception exc)
			{
				throw new Exception(exc.ToString());
			}
		}

		/// <summary>
		/// Loads only once, because a list that already holds images returns at once. If a file
		/// fails to load, the error is logged and only the images added before it remain, so higher
		/// ImageIndex values fall outside the range SetImage accepts.
		/// </summary>
		private void FillImageList()
		{
			string strFilename = String.Empty;
			try
			{
				if(this._imageList == null) _imageList = new ImageList();
				if(this._imageList.Images.Count > 0) return;

				lock(this._imageList)
				{
					_imageList.ImageSize = new Size(24, 24);

					strFilename = TpuControlBase.ResourceFolder + "Init24.gif";
					_imageList.Images.Add(new Bitmap(strFilename));

					strFilename = TpuControlBase.ResourceFolder + "Unknown24.gif";
					_imageList.Images.Add(new Bitmap(strFilename));

					strFilename = TpuControlBase.ResourceFolder + "OperationStateAutoGray24.gif";
					_imageList.Images.Add(new Bitmap(strFilename));

					strFilename = TpuControlBase.ResourceFolder + "OperationStateAutoGreen24.gif";
					_imageList.Images.Add(new Bitmap(strFilename));

					strFilename = TpuControlBase.ResourceFolder + "OperationStateManual24.gif";
					_imageList.Images.Add(new Bitmap(strFilename));

					strFilename = TpuControlBase.ResourceFolder + "OperationStateManualFullGray24.gif";
					_imageList.Images.Add(new Bitmap(strFilename));

					strFilename = TpuControlBase.ResourceFolder + "OperationStateManualFull24.gif";
					_imageList.Images.Add(new Bitmap(strFilename));
				}
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}
		/// <summary>
		/// Before resources load, returns the id wrapped in quote characters, so
		/// CommunicationLostRestarting is shown as "CommunicationLostRestarting" and the missing
		/// lookup stays visible.
		/// </summary>
		private string GetString(string id)
		{
			if(_resources == null) return "\"" + id + "\"";
			return _resources.GetString(id);
		}
		#endregion

		#region time
		/// <summary>
		/// Acts only on Windows CE. Copies the controller time into SYSTEMTIME field by field and
		/// applies it with SetLocalTime, so the value is taken as local time; wDayOfWeek stays 0. A
		/// tick before Initialize has set _controller fails here and is only logged.
		/// </summary>
		private void SetTime()
		{
			try
			{
				if(System.Environment.OSVersion.Platform == PlatformID.WinCE)
				{
					DateTime t = _controller.Time;

					SYSTEMTIME sysTime = new SYSTEMTIME();
					sysTime.wYear = (ushort)t.Year;
					sysTime.wMonth = (ushort)t.Month;
					sysTime.wDay = (ushort)t.Day;
					sysTime.wHour = (ushort)t.Hour;
					sysTime.wMinute = (ushort)t.Minute;
					sysTime.wSecond = (ushort)t.Second;
					sysTime.wMilliseconds = (ushort)t.Millisecond;

				    SetLocalTime(sysTime);					
				}
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}

		/// <summary>
		/// Field order follows the Win32 SYSTEMTIME layout of eight 16-bit fields.
		/// </summary>
		private class SYSTEMTIME
		{
			public ushort wYear;
			public ushort wMonth;
			public ushort wDayOfWeek;
			public ushort wDay;
			public ushort wHour;
			public ushort wMinute;
			public ushort wSecond;
			public ushort wMilliseconds;
		}
		#endregion

		#region clock update timer

		/// <summary>
		/// The Windows Forms timer raises Tick on the UI thread every 30000 ms from construction
		/// onward.
		/// </summary>
		private void InitializeComponent()
		{
			_timer = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			//
			// Timer
			//
			this._timer.Enabled = true;
			this._timer.Interval = 30000;						// Millisec
			this._timer.Tick += new EventHandler(timer_Tick);
            // 
            // TpuCtrlControllerMode
            // 
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Aborts any still-tracked clock thread from the previous tick before starting a new
		/// background one, so only one timer-started SetTime thread is tracked; the thread started
		/// by Initialize is not tracked.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			try
			{
				if(_threadUpdateClock != null)
				{
                    _threadUpdateClock.Abort();
                    _threadUpdateClock = null;
				}
				_threadUpdateClock = new Thread(new ThreadStart(this.SetTime));
				_threadUpdateClock.IsBackground = true;
				_threadUpdateClock.Start();
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}
		#endregion
		#endregion
	}
}
