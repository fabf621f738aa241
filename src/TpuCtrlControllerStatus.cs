/*
 * Shows the controller state as a 24-pixel icon. When the motors are on, it picks a running or a
 * stopped icon from the execution state of the first RAPID motion task. Initialize subscribes to
 * the controller's StateChanged and that task's ExecutionStateChanged. Both handlers post
 * UpdateImage to the UI thread with the current pair of values. Entering AutoForbidden also opens
 * a popup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens;

using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;

namespace DRAVEVIO.Robotics.Paint.TPU.Indicators
{
	using Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;

	public class TpuCtrlControllerStatus : DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox, ITpuPlugIn
	{
		#region attributes
		ITpuApplication m_iTpuApplication;
		private Controller m_Controller;
		private Task m_Task;
		/// <summary>
		/// Holds the last state UpdateImage drew, so the AutoForbidden popup opens only on the
		/// transition into that state and not on each repeated event.
		/// </summary>
		private ControllerState m_ShownState;
		ImageList m_ImageList;
		#endregion

		#region methods
		#region constructors & destructors
		public TpuCtrlControllerStatus() : base()
		{
			m_ImageList = null;

			this.Transparent=true;
			this.BackColor = Color.White;
		}
		#endregion

		#region buildup_of_imagelist
		/// <summary>
		/// UpdateImage picks images by hard-coded index 0 to 8, so this add order must stay in step
		/// with its switch. A load failure is logged and leaves a shorter list, and a higher index
		/// then throws inside UpdateImage, where it is logged.
		/// </summary>
		private void BuildImageList()
		{
			try
			{
				if(m_ImageList != null) return;
				m_ImageList = new ImageList();
				m_ImageList.ImageSize = new System.Drawing.Size(24, 24);

				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "Unknown24.gif")); // Unknown
				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "Init24.gif")); // Init
				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "Forbidden24.gif")); // AutoForbidden
				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "EmyStop24.gif")); // EmyStop
				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "EmyStopNotAck24.gif")); // EmyStopNotAck
				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "ChainBroken24.gif")); // SafeguardStop
				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "StopGray24.gif")); // RapidStop
				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "StopGreen24.gif")); // RapidStopMotOff
				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "PlayGreen24.gif")); // RapidRunning
				this.Image = null;
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}
		#endregion

		#region event_handling
		/// <summary>
		/// Reads the motion task's execution state on the event thread. If there is no motion task,
		/// or the read fails, the default ExecutionState is sent. The handler always posts through
		/// BeginInvoke without testing InvokeRequired.
		/// </summary>
		private void m_Controller_StateChanged(Controller sender, ControllerState value)
		{
			try
			{
				ExecutionState taskExecutionState = default(ExecutionState);
				try
				{
					if(m_Task != null)
					{
						taskExecutionState = this.m_Task.ExecutionState;
					}
				}
				catch (Exception exc)
				{
					Log.Exception(exc);
				}
				Handler<ControllerState, ExecutionState> deleg = new Handler<ControllerState, ExecutionState>(this.UpdateImage);
				this.BeginInvoke(deleg, new object[]{value, taskExecutionState});
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}
		/// <summary>
		/// Pairs the new execution state with the controller state read when the event fires.
		/// </summary>
		private void task_ExecutionStateChanged(Task sender, ExecutionState value)
		{
			try
			{
				Handler<ControllerState, ExecutionState> deleg = new Handler<ControllerState, ExecutionState>(this.UpdateImage);
				this.BeginInvoke(deleg, new object[]{m_Controller.State, value});
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}

		/// <summary>
		/// A state with no case keeps the current image. For MotorsOn, Running selects index 8 and
		/// every other execution state selects index 7.
		/// </summary>
		private void UpdateImage(ControllerState controllerState, ExecutionState executionState)
		{
			try
			{
				switch(controllerState)
				{
					case ControllerState.EmergencyStop:
						this.Image = this.m_ImageList.Images[3];
						break;
					case ControllerState.EmergencyStopReset:
						this.Image = this.m_ImageList.Images[4];
						break;
					case ControllerState.AutoStopped:
						this.Image = this.m_ImageList.Images[5];
						break;
					case ControllerState.RapidStopped:
						this.Image = this.m_ImageList.Images[6];
						break;
					case ControllerState.AutoForbidden:
						this.Image = this.m_ImageList.Images[2];
						break;
					case ControllerState.Init:
						this.Image = this.m_ImageList.Images[1];
						break;
					case ControllerState.Unknown:
						this.Image = this.m_ImageList.Images[0];
						break;
					case ControllerState.MotorsOn: // ExecutionState of the motion task
						if(executionState.Equals(ExecutionState.Running))
						{
							this.Image = this.m_ImageList.Images[8];
						}
						else
						{
							this.Image = this.m_ImageList.Images[7];
						}
						break;
					default:
						break;
				}
				this.Invalidate();
				// The popup opens only when the state has just become AutoForbidden and a screen
				// is active; m_ShownState is updated either way.
				if(controllerState == ControllerState.AutoForbidden && m_ShownState != ControllerState.AutoForbidden &&
					m_iTpuApplication.ActiveScreen != null)
				{
					((Controls.Internal.TpuGuiBase)m_iTpuApplication.ActiveScreen).TpuShowPopup(new TpuPopupMessage(m_iTpuApplication.LoadResources(this).GetString("ContollerGoneToSysFail"), Buttons.Ok|Buttons.Yes|Buttons.No));
				}
				m_ShownState = controllerState;
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}
		#endregion

		#region initialize_&_stuff
		/// <summary>
		/// Only the first task with Motion set is subscribed and stored, and StateChanged is
		/// subscribed even when no motion task exists. The image stays null until the first event
		/// arrives.
		/// </summary>
		void ITpuPlugIn.Initialize(ITpuApplication iTpuApplication)
		{
			try
			{
				m_iTpuApplication = iTpuApplication;

				// OK, get controller and registrer for an event
				BuildImageList();

				m_Controller = TpuWindowBaseRobot.GetController();

				if(m_Controller != null)
				{
					if(m_Controller.Rapid != null && m_Controller.Rapid.Tasks != null)
					{
						foreach(Task task in m_Controller.Rapid.Tasks)
						{
							if(task != null && task.Motion == true)
							{
								task.ExecutionStateChanged += new Handler<Task,ExecutionState>(task_ExecutionStateChanged);
								m_Task = task;
								break;
							}
						}
					}
					m_Controller.StateChanged += new Handler<Controller,ControllerState>(m_Controller_StateChanged);
				}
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
