/*
 * Shows a window telling the operator that the controller's operating mode has changed and, when
 * automatic-mode conditions are pending, listing each of them. SetModeChanged fills the header,
 * icon and body text and stores the condition requests in Tag. TpuActivate later reads Tag to
 * decide whether OK can be used at once or only after Acknowledge. OnTpuCommand handles the two
 * shortcut buttons: Acknowledge enables OK, and OK records the result, finishes the window and
 * raises Closed. The icon lists are loaded in the constructor, and the image indices used
 * elsewhere depend on their fixed order.
 */
using System;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint.TPU.Screens;
using DRAVEVIO.Robotics.Paint.TPU.Controls.TpuShortcutBar;


namespace DRAVEVIO.Robotics.Paint.TPU.Indicators
{
    using Controller = DRAVEVIO.Robotics.Paint.Controller.IRC5.Controller;

    /// <summary>
    /// UI object for the TPU integration of the Change Mode function
    /// TpuWndModeChanged inherits from TpuWindowBase and overrides TpuActivate and 
    /// OnTpuCommand for display and event handling
    /// </summary>
    public class TpuWndModeChanged : TpuWindowBase
    {
        /// <summary>
        /// Raised only from the OK command, after TpuFinishWindow, with this window as sender.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Constructor
        /// Fills internal image list 
        /// </summary>
        public TpuWndModeChanged()
        {
            InitializeComponent();
            // Both lists must be filled before SetModeChanged runs, because it indexes them
            // directly.
            FillImageList24();
            FillImageList32();

            // Set TPwindow priority: can not be replaced.
            PriorityLevel = 100;
        }
        /// <summary>
        /// Overridden base function
        /// </summary>
        protected override void TpuActivate()
        {
            try
            {
                base.TpuActivate();

                // If an autoConditionRequest then display likewise
                // otherwise display the normal layout with the OK button visible
                AutoConditionRequest[] autoConditionRequest = Tag as AutoConditionRequest[];
                // Tag is set by SetModeChanged, so that call must come before activation for the
                // layout to match. With pending conditions, OK is shown but disabled and
                // Acknowledge is selected, so the operator must acknowledge first. Without them,
                // Acknowledge is hidden and OK is ready.
                if (autoConditionRequest != null && autoConditionRequest.Length > 0)
                {
                    (Menu as TpuShortcut).GetItem("OK").Visible = true;
                    (Menu as TpuShortcut).GetItem("OK").Selected = false;
                    (Menu as TpuShortcut).GetItem("OK").Enabled = false;
                    (Menu as TpuShortcut).GetItem("Acknowledge").Visible = true;
                    (Menu as TpuShortcut).GetItem("Acknowledge").Enabled = true;
                    (Menu as TpuShortcut).GetItem("Acknowledge").Selected = true;
                }
                else
                {
                    (Menu as TpuShortcut).GetItem("OK").Visible = true;
                    (Menu as TpuShortcut).GetItem("OK").Enabled = true;
                    (Menu as TpuShortcut).GetItem("OK").Selected = true;

                    (Menu as TpuShortcut).GetItem("Acknowledge").Selected = false;
                    (Menu as TpuShortcut).GetItem("Acknowledge").Visible = false;
                    (Menu as TpuShortcut).GetItem("Acknowledge").Enabled = false;
                }
                (Menu as TpuShortcut).Invalidate();
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
            }
        }
        /// <summary>
        /// Sets the notification 
        /// </summary>
        public void SetModeChanged(Controller controller, ControllerMode mode, AutoConditionRequest[] autoConditionRequest)
        {
            try
            {
                // Returns without touching Tag or the displayed text, so the window keeps whatever
                // content an earlier call gave it.
                if (controller == null)
                {
                    Paint.Logging.Log.Msg(Paint.Logging.Log.Severity.Error, "controller == null");
                    return;
                }

                // If an autoConditionRequest then indicate the tag for the display function
                // otherwise set it to null in case earlier an autoConditionRequest was set but not yet displayed
                if (autoConditionRequest != null && autoConditionRequest.Length > 0)
                {
                    Tag = autoConditionRequest;
                }
                else
                {
                    Tag = null;
                }
                // Strings are looked up by key in the resources loaded for this window on each
                // call.
                DRAVEVIO.Robotics.Paint.Resources.Resources resources = ResourceManager.Instance.LoadResources(this);
                StringBuilder sb = new StringBuilder();
                // Picks the header text and the 32 and 24 pixel icons by index in their fill
                // order: 0 for automatic, 1 for manual full speed and 2 for any other mode.
                switch (mode)
                {
                    case ControllerMode.ModeManualFullSpeed:
                        lblHeader.Text = resources.GetString("TpuWndModeChanged.ManualFullSpeedModeHasBeenSelected");
                        pbImage.Image = _imageList32x32.Images[1];
                        SetIcon(_imageList24x24.Images[1]);
                        break;
                    case ControllerMode.ModeAuto:
                        lblHeader.Text = resources.GetString("TpuWndModeChanged.AutomaticModeHasBeenSelected");
                        pbImage.Image = _imageList32x32.Images[0];
                        SetIcon(_imageList24x24.Images[0]);
                        break;
                    default:
                        lblHeader.Text = resources.GetString("TpuWndModeChanged.OperatingModeIsChanged");
                        pbImage.Image = _imageList32x32.Images[2];
                        SetIcon(_imageList24x24.Images[2]);
                        break;

                }
                // Each request adds one line. For most conditions, Acknowledgeable chooses between
                // a message saying the change will be made and one saying the condition is
                // present. AutoStartPermanent and AutoStartTasks always use a single message.
                if (autoConditionRequest != null && autoConditionRequest.Length > 0)
                {
                    for (int i = 0; i < autoConditionRequest.Length; i++)
                    {
                        switch (autoConditionRequest[i].AutoCondition)
                        {
                            case AutoCondition.AutoRemoveDisabled:
                                if (autoConditionRequest[i].Acknowledgeable)
                                {
                                    sb.Append(resources.GetString("TpuWndModeChanged.DisabledTasksWillBeEnabled"));
                                }
                                else
                                {
                                    sb.Append(resources.GetString("TpuWndModeChanged.ThereAreDisabledTasks"));
                                }
                                break;

                            case AutoCondition.AutoRemoveSimulatedSignals:
                                if (autoConditionRequest[i].Acknowledgeable)
                                {
                                    sb.Append(resources.GetString("TpuWndModeChanged.SimulationOfSignalsWillBeRemoved"));
                                }
                                else
                                {
                                    sb.Append(resources.GetString("TpuWndModeChanged.ThereAreSimulatedSignals"));
                                }
                                break;

                            case AutoCondition.AutoMoveToMainPerm:
                                if (autoConditionRequest[i].Acknowledgeable)
                                {
                                    sb.Append(resources.GetString("TpuWndModeChanged.ProgramPointerWillBeResetToMain"));
                                }
                                else
                                {
                                    sb.Append(resources.GetString("TpuWndModeChanged.ProgramExecutionWillNotStartAtMain"));
                                }
                                break;

                            case AutoCondition.AutoNormalSpeed:
                                if (autoConditionRequest[i].Acknowledgeable)
                                {
                                    sb.Append(resources.GetString("TpuWndModeChanged.SpeedWillBeChangedTo100%"));
                                }
                                else
                                {
                                    sb.Append(resources.GetString("TpuWndModeChanged.SpeedIsNot100%"));
                                }
                                break;

                            case AutoCondition.AutoStartPermanent:
                                sb.Append(resources.GetString("TpuWndModeChanged.TheRunningModeWillBeChanged"));
                                break;

                            case AutoCondition.AutoStartTasks:
                                sb.Append(resources.GetString("TpuWndModeChanged.StaticSemiStaticTasksWillBeStarted"));
                                break;

                            default:
                                // The newline below is still appended, so an unknown condition
                                // leaves an empty line in the text.
                                Log.Msg(DRAVEVIO.Robotics.Paint.Logging.Log.Severity.Minor, "Unknown autocondition: " + autoConditionRequest[i].AutoCondition.ToString());
                                break;
                        }
                        sb.Append("\n");
                    }
                    // For example, an acknowledgeable AutoNormalSpeed request followed by an
                    // AutoStartTasks request gives this body: the speed line, the tasks line, a
                    // blank line, the acknowledge-then-OK instruction, a blank line and the cancel
                    // instruction.
                    sb.Append("\n");
                    sb.Append(resources.GetString("TpuWndModeChanged.FirstSelectAcknowledgeAndThenOK"));
                    // Whenever conditions are pending, this replaces the 32 pixel mode icon chosen
                    // above with index 2. The 24 pixel icon passed to SetIcon stays as the mode
                    // chose it.
                    pbImage.Image = _imageList32x32.Images[2];
                }
                else
                {
                    sb.Append(resources.GetString("TpuWndModeChanged.SelectOKToAcknowledgeTheChangeOfOperatingMode"));
                }
                // The cancel instruction ends the text in both cases.
                sb.Append("\n\n");
                sb.Append(resources.GetString("TpuWndModeChanged.ToCancelSwitchBackToMANUAL"));

                textBoxText.Text = sb.ToString();
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
            }
        }

        #region Properties

        /// <summary>
        /// Overridden base member
        /// Shortcut bar commands are received here
        /// </summary>
        public override void OnTpuCommand(TpuShortcut sender)
        {
            try
            {
                // The base handler runs first for every command. IDs other than OK and Acknowledge
                // get no further handling here.
                base.OnTpuCommand(sender);
                switch (sender.ID)
                {
                    case "OK":
                        // The result is stored before the window is finished, so handlers of
                        // Closed can already read DlgResult.
                        _dlgResult = Buttons.Ok;
                        TpuFinishWindow();
                        // Closed may have no subscribers, hence the null check.
                        if (this.Closed != null)
                        {
                            this.Closed(this, new EventArgs());
                        }
                        break;
                    // Gives the same button layout TpuActivate uses when there are no conditions:
                    // OK becomes usable and selected, while Acknowledge is disabled, so it can be
                    // pressed only once.
                    case "Acknowledge":
                        // Update button states 
                        (Menu as TpuShortcut).GetItem("OK").Enabled = true;
                        (Menu as TpuShortcut).GetItem("OK").Selected = true;
                        (Menu as TpuShortcut).GetItem("Acknowledge").Enabled = false;
                        (Menu as TpuShortcut).GetItem("Acknowledge").Selected = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
            }
        }
        /// <summary>
        /// Holds Ok after the OK command. Until then it holds the default value of Buttons, since
        /// nothing else in this class assigns it.
        /// </summary>
        public Buttons DlgResult
        {
            get
            {
                return _dlgResult;
            }
        }

        #endregion

        #region Private members
        protected Buttons _dlgResult;
        private ImageList _imageList32x32;
        /// <summary>
        /// Creates the list if needed and returns early when it already has images, so repeated
        /// calls do not add duplicates. The load order fixes the indices SetModeChanged uses: 0 for
        /// automatic, 1 for manual full speed, and 2 for other modes and for pending conditions.
        /// </summary>
        private void FillImageList32()
        {
            // Holds the path being loaded. A failing Bitmap load is logged, and the images added
            // before it stay in the list.
            string ress = string.Empty;
            try
            {
                if (_imageList32x32 == null)
                {
                    _imageList32x32 = new ImageList();
                }
                if (_imageList32x32.Images.Count > 0)
                {
                    return;
                }
                lock (_imageList32x32)
                {
                    _imageList32x32.ImageSize = new Size(32, 32);
                    ress = TpuControlBase.ResourceFolder + "ModeAuto32.gif";
                    _imageList32x32.Images.Add(new Bitmap(ress));
                    ress = TpuControlBase.ResourceFolder + "ModeManualFullSpeed32.gif";
                    _imageList32x32.Images.Add(new Bitmap(ress));
                    ress = TpuControlBase.ResourceFolder + "Warning32.gif";
                    _imageList32x32.Images.Add(new Bitmap(ress));
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
            }
        }

        private ImageList _imageList24x24;
        /// <summary>
        /// Follows the same pattern as FillImageList32 at 24 pixels. These images go to SetIcon
        /// with the same meaning for each index.
        /// </summary>
        private void FillImageList24()
        {
            string ress = string.Empty;
            try
            {
                if (_imageList24x24 == null)
                {
                    _imageList24x24 = new ImageList();
                }
                if (_imageList24x24.Images.Count > 0)
                {
                    return;
                }
                lock (_imageList24x24)
                {
                    _imageList24x24.ImageSize = new Size(24, 24);
                    ress = TpuControlBase.ResourceFolder + "OperationStateAutoGreen24.gif";
                    _imageList24x24.Images.Add(new Bitmap(ress));
                    ress = TpuControlBase.ResourceFolder + "OperationStateManual24.gif";
                    _imageList24x24.Images.Add(new Bitmap(ress));
                    ress = TpuControlBase.ResourceFolder + "Warning24.gif";
                    _imageList24x24.Images.Add(new Bitmap(ress));
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The image lists are created by this class rather than the designer container, so
                // they are released here explicitly.
                if (_imageList32x32 != null) _imageList32x32.Dispose();
                if (_imageList24x24 != null) _imageList24x24.Dispose();
            }
            base.Dispose(disposing);
        }

        private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuTextBox textBoxText;
        /// <summary>
        /// Public, so code outside the window can reach the picture box directly.
        /// </summary>
        public DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox pbImage;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel lblHeader;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxText = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuTextBox();
            this.pbImage = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox();
            this.lblHeader = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.SuspendLayout();

            this.textBoxText.Alignment = System.Drawing.StringAlignment.Near;
            this.textBoxText.BackColor = System.Drawing.Color.White;
            this.textBoxText.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
            this.textBoxText.DoubleBuffered = false;
            this.textBoxText.LineAlignment = System.Drawing.StringAlignment.Near;
            this.textBoxText.Location = new System.Drawing.Point(41, 39);
            this.textBoxText.Name = "textBoxText";
            this.textBoxText.ScrollBars = DRAVEVIO.Robotics.Paint.TPU.Controls.TpuScrollableControlBase.enumScrollBars.None;
            this.textBoxText.Size = new System.Drawing.Size(276, 150);
            this.textBoxText.TabIndex = 2;
            this.textBoxText.Text = "";
            this.textBoxText.Transparent = true;

            this.pbImage.BackColor = System.Drawing.Color.White;
            this.pbImage.DoubleBuffered = false;
            this.pbImage.Image = null;
            this.pbImage.Location = new System.Drawing.Point(3, 2);
            this.pbImage.Name = "pbImage";
            this.pbImage.Size = new System.Drawing.Size(32, 32);
            this.pbImage.TabIndex = 0;
            this.pbImage.Text = "";
            this.pbImage.Transparent = true;

            this.lblHeader.Alignment = System.Drawing.StringAlignment.Near;
            this.lblHeader.BackColor = System.Drawing.Color.White;
            this.lblHeader.BorderFrame = DRAVEVIO.Robotics.Paint.TPU.Controls.BorderFrame.None;
            this.lblHeader.DoubleBuffered = false;
            this.lblHeader.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.lblHeader.LineAlignment = System.Drawing.StringAlignment.Center;
            this.lblHeader.Location = new System.Drawing.Point(41, 2);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(276, 32);
            this.lblHeader.TabIndex = 1;
            this.lblHeader.Transparent = true;

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.textBoxText);
            this.Controls.Add(this.pbImage);
            this.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.Name = "TpuWndModeChanged";
            this.Size = new System.Drawing.Size(320, 192);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
