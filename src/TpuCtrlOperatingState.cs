/*
 * Shows the robot controller's current state as a 24x24 icon in a picture box plugged into the
 * TPU. Initialize gets the controller from TpuWindowBaseRobot, subscribes to its StateChanged
 * event and queues the building of the icon list on the UI thread. Each state change is moved onto
 * the UI thread, where the icon list is built if it is still missing and the state is mapped to an
 * image by its position in that list. Exceptions at each step are logged rather than thrown.
 */
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.TPU.Indicators
{
    using Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;

    public class TpuCtrlOperatingState : PictureBox, ITpuPlugIn
    {
        private ITpuApplication m_iTpuApplication;
        private Controller m_Controller;
        /// <summary>
        /// Filled once by BuildImageList. The switch in m_Controller_StateChanged relies on the
        /// position of each image, so adding or reordering images means changing the indices there
        /// too.
        /// </summary>
        private ImageList m_ImageList;

        public TpuCtrlOperatingState()
        {
            this.m_ImageList = null;
        }
        private void BuildImageList()
        {
            try
            {
                // Builds the list only on the first call, so the queued call from Initialize and
                // every state change can both call this without loading the images again.
                if (this.m_ImageList == null)
                {
                    this.m_ImageList = new ImageList();
                    this.m_ImageList.ImageSize = new Size(24, 24);

                    this.m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "Unknown24.gif"));
                    this.m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "Init24.gif"));
                    this.m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "Forbidden24.gif"));
                    this.m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "EmyStop24.gif"));
                    this.m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "ChainBroken24.gif"));
                    this.m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "EmyStopNotAck24.gif"));

                    this.m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "StopGray24.gif"));
                    this.m_ImageList.Images.Add(new Bitmap(TpuControlBase.ResourceFolder + "StopGreen24.gif"));

                    // Clears the shown image so the box stays empty until the first state change
                    // picks one.
                    base.Image = null;
                }
            }
            catch (System.Exception ex)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
            }
        }

        private void m_Controller_StateChanged(Controller sender, ControllerState value)
        {
            try
            {
                // StateChanged may be raised off the UI thread. In that case the call is queued
                // onto the control's thread with the same arguments, and this invocation returns.
                if (this.InvokeRequired)
                {
                    BeginInvoke(new Handler<Controller, ControllerState>(m_Controller_StateChanged), sender, value);
                    return;
                }

                try
                {
                    BuildImageList();

                    // Indices follow the load order in BuildImageList; for example, Estop shows
                    // the sixth image loaded (index 5). A state not listed here leaves the current
                    // image in place.
                    switch (value)
                    {
                        case ControllerState.Emergency:
                            base.Image = m_ImageList.Images[3];
                            break;
                        case ControllerState.ActiveEmergency:
                            base.Image = m_ImageList.Images[4];
                            break;
                        case ControllerState.Estop:
                            base.Image = m_ImageList.Images[5];
                            break;
                        case ControllerState.SGresetReq:
                            base.Image = m_ImageList.Images[6];
                            break;
                        case ControllerState.SafetyGuard:
                            base.Image = m_ImageList.Images[7];
                            break;
                        case ControllerState.Auto:
                            base.Image = m_ImageList.Images[2];
                            break;
                        case ControllerState.Init:
                            base.Image = m_ImageList.Images[1];
                            break;
                        case ControllerState.Unknown:
                            base.Image = m_ImageList.Images[0];
                            break;
                    }
                    this.Invalidate();
                }
                catch (System.Exception ex)
                {
                    Log.Exception(ex);
                }
            }
            catch (System.Exception ex2)
            {
                Log.Exception(ex2);
            }

        }
        #region ITpuPlugIn Members

        void ITpuPlugIn.Initialize(ITpuApplication iTpuApplication)
        {
            this.m_iTpuApplication = iTpuApplication;

            try
            {
                m_Controller = TpuWindowBaseRobot.GetController();
                m_Controller.StateChanged += new Handler<Controller, ControllerState>(m_Controller_StateChanged);
            }
            catch (System.Exception ex)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
            }
            // Queued on the UI thread whether or not the controller subscription succeeded, so the
            // icons are loaded even if no state change ever arrives.
            BeginInvoke(new Handler(BuildImageList));
        }
        #endregion
    }
}
