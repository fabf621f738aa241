/*
 * Shows the execution state of the first RAPID motion task as a 24-pixel icon. The constructor
 * makes an empty image list, and Initialize fills it and subscribes to the task. The handler then
 * swaps the image on the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.Logging;

using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;

namespace DRAVEVIO.Robotics.Paint.TPU.Indicators
{
	using Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;

	internal class TpuCtrlExecutionState : DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox, ITpuPlugIn
	{
		ITpuApplication m_iTpuApplication;

		ImageList m_ImageList;
		Controller m_Controller;
		#region constructors & destructors
		public TpuCtrlExecutionState() : base()
		{
			m_ImageList = new ImageList();
			m_ImageList.ImageSize = new System.Drawing.Size(24, 24);

			this.Transparent=true;
			this.BackColor = Color.White;
		}
		#endregion

		#region method_for_ITpuPlugIn
		/// <summary>
		/// Image load failures are logged and setup continues. The handler is then called once
		/// directly with the task's current state, so the icon is correct before the first change
		/// event. Without a controller or tasks, the image stays null.
		/// </summary>
		void ITpuPlugIn.Initialize(ITpuApplication iTpuApplication)
		{
			Log.Msg(Log.Severity.Info, this.GetType().ToString() + "::ITpuPlugIn.Initialize(...)");

			m_iTpuApplication = iTpuApplication;

			try
			{
				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "Unknown24.gif")); // Unknown
				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "StopGreen24.gif")); // RapidStopMotOff
				m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "PlayGreen24.gif")); // RapidRunning
				this.Image = null;
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}

			// OK, get controller and registrer for an event
			m_Controller = TpuWindowBaseRobot.GetController();

            // find motion task, we are currently only supporting one motion task
			if(m_Controller != null && m_Controller.Rapid != null && m_Controller.Rapid.Tasks != null)
			{
				foreach(Task task in m_Controller.Rapid.Tasks)
				{
					if(task.Motion == true)
					{
						task.ExecutionStateChanged += new Handler<Task,ExecutionState>(task_ExecutionStateChanged);
						task_ExecutionStateChanged(task, task.ExecutionState);
						break;
					}
				}
			}
		}
		#endregion

		#region method_for_event_ExecutionStateChanged
		/// <summary>
		/// Unknown, Stopped and Empty all show the stopped icon at index 1, and Running shows index
		/// 2. Any other state shows Unknown24 at index 0, so these indices must match the add order
		/// in Initialize.
		/// </summary>
		private void task_ExecutionStateChanged(Task sender, ExecutionState value)
		{
			try
			{
				if(InvokeRequired)
				{
					Handler<Task,ExecutionState> deleg = new Handler<Task,ExecutionState>(task_ExecutionStateChanged);
					BeginInvoke(deleg, new object[]{sender,value});
					return;
				}

				switch(value)
				{
					case ExecutionState.Unknown:
					case ExecutionState.Stopped:
					case ExecutionState.Empty:
						this.Image = this.m_ImageList.Images[1];
						break;
					case ExecutionState.Running:
						this.Image = this.m_ImageList.Images[2];
						break;
					default:
						this.Image = this.m_ImageList.Images[0];
						break;
				}
				this.Invalidate();
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
			}
		}
		#endregion
	}
}
