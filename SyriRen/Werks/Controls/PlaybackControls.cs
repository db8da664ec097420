/*
 * Hosts a shuttle wheel and five windowless buttons (previous/next segment, step left/right,
 * play/pause) that drive recorded-video playback through the camera manager. The constructor
 * creates and wires the buttons, and OnLayout centres the wheel and places the other buttons
 * outward from it, overlapping it. The PlaybackState setter is the single place that starts or
 * pauses the playback time manager, and it keeps the play button's checked image and tooltip in
 * step. The segment and frame buttons either change state through the main form's playback
 * controller or call the camera manager's seek methods directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriRen.Werks;
using SyriRen.Werks.Controls.Windowless;
using SyriRen.Werks.Properties;
using SyriRen.Werks.Wasatch;

namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// A GDI+ windowless control containing shuttle wheel slider, and
    /// the Frames+-, Play, and Segments+- buttons below it.
    /// </summary>
    public class PlaybackControls : WindowlessHost
    {
        #region Constructor

        public PlaybackControls()
        {
            InitializeComponent();
            // Must run after InitializeComponent and only once, because each call adds another
            // full set of buttons to WindowlessControls.
            InitializeWindowlessControls();
        }

        /// <summary>
        /// Add buttons to the <see cref="WindowlessControl.WindowlessControls"/> collection.
        /// This method is intended to be called once, right after InitializeComponent.
        /// </summary>
        private void InitializeWindowlessControls()
        {
            // Each field is assigned inside the array initializer, so the fields and the
            // collection hold the same instances.
            this.WindowlessControls.AddRange(new WindowlessControl[] 
            { 
                m_Button_PrevSeg = new WindowlessButton(this),
                m_Button_NextSeg = new WindowlessButton(this),
                m_Button_FrameLeft = new WindowlessRepeatButton(this),
                m_Button_FrameRight = new WindowlessRepeatButton(this),
                m_ShuttleWheel = new PlaybackShuttle(this),
                m_Button_Play = new WindowlessCheckButton(this)
            });

            this.m_Button_PrevSeg.ImageNormal       = MyBitmaps.Jog_PrevSeg;
            this.m_Button_PrevSeg.ImagePressed      = MyBitmaps.Jog_PrevSeg_Down;
            this.m_Button_PrevSeg.Click            += new EventHandler(this.m_Button_PrevSeg_Click);
            this.m_Button_PrevSeg.ToolTipText       = Resources.Playback_PreviousSegment + " " + Resources.KeyboardShortcut_Playback_PreviousSegment;

            this.m_Button_NextSeg.ImageNormal       = MyBitmaps.Jog_NextSeg;
            this.m_Button_NextSeg.ImagePressed      = MyBitmaps.Jog_NextSeg_Down;
            this.m_Button_NextSeg.Click            += new EventHandler(this.m_Button_NextSeg_Click);
            this.m_Button_NextSeg.ToolTipText       = Resources.Playback_NextSegment + " " + Resources.KeyboardShortcut_Playback_NextSegment;

            this.m_Button_FrameLeft.ImageNormal     = MyBitmaps.Jog_FrameLeft;
            this.m_Button_FrameLeft.ImagePressed    = MyBitmaps.Jog_FrameLeft_Down;
            this.m_Button_FrameLeft.Click          += new EventHandler(this.m_Button_FrameLeft_Click);
            // All three repeat intervals are set to 150, so holding the button steps at one steady
            // rate instead of speeding up.
            this.m_Button_FrameLeft.NormalRepeatInterval = this.m_Button_FrameLeft.FasterRepeatInterval = this.m_Button_FrameLeft.FastestRepeatInterval = 150D;
            this.m_Button_FrameLeft.ToolTipText     = Resources.Playback_StepBackward + " " + Resources.KeyboardShortcut_Playback_StepBackward;

            this.m_Button_FrameRight.ImageNormal    = MyBitmaps.Jog_FrameRight;
            this.m_Button_FrameRight.ImagePressed   = MyBitmaps.Jog_FrameRight_Down;
            this.m_Button_FrameRight.Click         += new EventHandler(this.m_Button_FrameRight_Click);
            this.m_Button_FrameRight.NormalRepeatInterval = this.m_Button_FrameRight.FasterRepeatInterval = this.m_Button_FrameRight.FastestRepeatInterval = 150D;
            this.m_Button_FrameRight.ToolTipText    = Resources.Playback_StepForward + " " + Resources.KeyboardShortcut_Playback_StepForward;
                        
            this.m_Button_Play.ImageNormal          = MyBitmaps.Jog_Play;
            this.m_Button_Play.ImagePressed         = MyBitmaps.Jog_Play_Down;
            this.m_Button_Play.ImageChecked         = MyBitmaps.Jog_Play_Checked;
            this.m_Button_Play.ImageCheckedPressed  = MyBitmaps.Jog_Play_CheckedDown;            
            // The play button gets no tooltip here because its text depends on the playback state,
            // which UpdatePlayPauseToolTips sets just below.
            this.m_Button_Play.Click               += new EventHandler(this.m_Button_PlayFwd_Click);

            UpdatePlayPauseToolTips();
        }

        #endregion

        
        #region Layout

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            // Center Shuttle Wheel Horizontally within self, leaving Top alone.
            CenterHorizontally(0, 0, 0, new WindowlessButton[] { m_ShuttleWheel });
            
            // Now lay out the buttons outward from centered Shuttle Wheel
            int const_y = m_ShuttleWheel.Top - 1 + (m_ShuttleWheel.Height / 2) - m_Button_PrevSeg.ImageNormal.Height / 2;
            // const_y centres each side button vertically on the wheel, less 1 pixel, using the
            // PrevSeg image height for all four. For example, with wheel Top 0, Height 100 and
            // image height 40, the result is 0 - 1 + 50 - 20 = 29. FrameLeft overlaps the wheel's
            // left edge by 18 pixels.
            m_Button_FrameLeft.Bounds     = new Rectangle(m_ShuttleWheel.Left - m_Button_FrameLeft.ImageNormal.Width + 18, const_y, m_Button_FrameLeft.ImageNormal.Width,  m_Button_FrameLeft.ImageNormal.Height);
            // PrevSeg overlaps FrameLeft by 24 pixels, so it must be placed after FrameLeft's
            // bounds are set.
            m_Button_PrevSeg.Bounds       = new Rectangle(m_Button_FrameLeft.Left - m_Button_PrevSeg.ImageNormal.Width + 24, const_y, m_Button_PrevSeg.ImageNormal.Width,       m_Button_PrevSeg.ImageNormal.Height);
            // Mirrors the left side: FrameRight starts 18 pixels inside the wheel's right edge,
            // and NextSeg, on the next line, overlaps FrameRight by 24.
            m_Button_FrameRight.Bounds    = new Rectangle(m_ShuttleWheel.Right - 18, const_y, m_Button_FrameRight.ImageNormal.Width, m_Button_FrameRight.ImageNormal.Height);
            m_Button_NextSeg.Bounds       = new Rectangle(m_Button_FrameRight.Right - 24, const_y, m_Button_NextSeg.ImageNormal.Width,  m_Button_NextSeg.ImageNormal.Height);
            // Play is centred inside the wheel, nudged 2 pixels right and down. For example, with
            // wheel Left 10, Width 200 and image width 60, the left edge is 10 + 2 + 100 - 30 =
            // 82.
            m_Button_Play.Bounds          = new Rectangle(m_ShuttleWheel.Left + 2 + m_ShuttleWheel.Width / 2 - m_Button_Play.ImageNormal.Width / 2,
                                                          m_ShuttleWheel.Top  + 2 + m_ShuttleWheel.Height / 2 - m_Button_Play.ImageNormal.Height / 2,
                                                          m_Button_Play.ImageNormal.Width,
                                                          m_Button_Play.ImageNormal.Height);
        }
        #endregion


        #region Public Interface

        public void ResetJogWheel()
        {
            m_ShuttleWheel.Reset();
        }

        /// <summary>
        /// The rate is read straight from the shuttle wheel and does not depend on PlaybackState.
        /// </summary>
        public double PlaybackRate
        {
            get { return m_ShuttleWheel.PlaybackRate; }
        }


        public PlaybackStates PlaybackState
        {
            get { return m_PlaybackControlsState; }
            set
            {
                // Assigning the current state again does nothing, so Play or Pause is not
                // re-issued and the tooltip is not refreshed.
                if (m_PlaybackControlsState != value)
                {
                    m_PlaybackControlsState = value;

                    // A forward-play request with no video at or after the current reference time
                    // is stored as Paused_Fwd instead. It then takes the pause branch, so the play
                    // button is left unchecked.
                    if (m_PlaybackControlsState == PlaybackStates.Play_Fwd &&
                        !G.CameraMgr.Playback_HaveVideoOnOrAfterTime(G.CameraMgr.PBTimeManager.CurrentReferenceTime)) 
                    {
                        // If we are currently at the end of all video, don't transition to play in the forward direction. Just be in paused state.
                        m_PlaybackControlsState = PlaybackStates.Paused_Fwd;
                    }

                    // Stopped and Paused_Fwd share one branch; any other state value only updates
                    // the field and the tooltip.
                    switch (m_PlaybackControlsState)
                    {
                        case PlaybackStates.Play_Fwd:
                            // The auto-skip check is made before the time manager starts playing.
                            G.CameraMgr.Playback_CheckForAutoSkip();
                            G.CameraMgr.PBTimeManager.Play();
                            m_Button_Play.Checked = true;
                            break;
                        case PlaybackStates.Stopped:
                        case PlaybackStates.Paused_Fwd:
                            G.CameraMgr.PBTimeManager.Pause();
                            CMeldeToDxCam.PausePlayback();
                            m_Button_Play.Checked = false;
                            break;
                    }
                    UpdatePlayPauseToolTips();
                }
            }
        }

        /// <summary>
        /// Passes the signed delta unchanged to the shuttle wheel.
        /// </summary>
        internal void BumpJogWheel(sbyte s8Delta) { m_ShuttleWheel.Bump(s8Delta); }
        #endregion

        #region Private Interface

        private void UpdatePlayPauseToolTips()
        {
            // May be reached from another thread via the PlaybackState setter, so the update is
            // posted to the UI thread and applied asynchronously.
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(UpdatePlayPauseToolTips));
                return;
            }

            this.m_Button_Play.ToolTipText = (this.m_PlaybackControlsState == PlaybackStates.Play_Fwd) ?
                                                  Resources.MainForm_Tooltip_Pause + " " + Resources.KeyboardShortcut_Playback_PlayPause : // Playing
                                                  Resources.MainForm_Tooltip_Play  + " " + Resources.KeyboardShortcut_Playback_PlayPause;  // Paused or stopped
        }


        #region Handling mouse events


        private void m_Button_PrevSeg_Click( object sender, EventArgs e )
        {
            // Playback is paused through the main form's playback controller before seeking, so a
            // segment jump always leaves playback in Paused_Fwd.
            G.MainForm.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;
            G.CameraMgr.Playback_BackupToPrevSegmentStart();
        }


        private void m_Button_NextSeg_Click( object sender, EventArgs e )
        {
            G.MainForm.PlaybackController.PlaybackState = PlaybackStates.Paused_Fwd;
            G.CameraMgr.Playback_AdvanceToNextSegmentStart();
        }


        internal void m_Button_PlayFwd_Click( object sender, EventArgs e )
        {
            // Toggles between forward play and forward pause; from Stopped it requests Play_Fwd,
            // which the setter may still turn into Paused_Fwd at the end of video.
            if ( PlaybackState == PlaybackStates.Play_Fwd )
                PlaybackState = PlaybackStates.Paused_Fwd;
            else
                PlaybackState = PlaybackStates.Play_Fwd;
        }


        private void m_Button_FrameRight_Click( object sender, EventArgs e )
        {
            // Stepping forward moves one frame, while stepping left (below) backs up a whole
            // keyframe interval rather than one frame.
            G.CameraMgr.Playback_GoForwardOneFrame();
        }


        private void m_Button_FrameLeft_Click( object sender, EventArgs e )
        {
            G.CameraMgr.Playback_BackupOneKeyframeInterval();
        }
        #endregion

        #endregion



        #region Inner Variables

        /// <summary>
        /// Starts as Stopped. A host that assigns Stopped during its own initialization therefore
        /// hits the no-change check, and nothing is sent to the camera manager.
        /// </summary>
        private PlaybackStates m_PlaybackControlsState = PlaybackStates.Stopped;

        #region Buttons

        private WindowlessButton m_Button_PrevSeg;
        private WindowlessButton m_Button_NextSeg;
        private WindowlessRepeatButton m_Button_FrameLeft;
        private WindowlessRepeatButton m_Button_FrameRight;
        /// <summary>
        /// The wheel is passed to CenterHorizontally in a WindowlessButton array in OnLayout, so
        /// PlaybackShuttle is a WindowlessButton subtype.
        /// </summary>
        private PlaybackShuttle m_ShuttleWheel;
        private WindowlessCheckButton m_Button_Play;

        #endregion

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the windowless buttons are held in
            // WindowlessControls and are not disposed in this method.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        } // Dispose(bool disposing)



        #region Component Designer generated code

        private ToolTip m_Tooltip_Balloon;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_Tooltip_Balloon = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // m_Tooltip_Balloon
            // 
            this.m_Tooltip_Balloon.IsBalloon = true;
            // 
            // PlaybackControls
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.ButtonFont = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Size = new System.Drawing.Size(258, 346);
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
