/*
 * Shows a borderless "please wait" window with a marquee progress bar, in one of two ways. In the
 * static way, ShowWaitForm starts one shared form on its own STA background thread with its own
 * message loop. The Set methods only write fields; every 50 ms the form's timer copies them onto
 * the label and caption. CloseForm only raises a flag, which the timer acts on by closing the
 * form. In the instance way, a public constructor takes an action that OnLoad runs on a task; the
 * form closes itself when the action ends, with Abort if it failed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace ZallaFen 
{
	/// <summary>
	/// 
	/// Diese Klasse dient zur Anzeige einer "Bitte warten" Form
	/// 
	/// Verwendung:
	/// ----------
	/// frmWaitForm.ShowWaitForm("Bitte warten", "Anzeige");
	/// Thread.Sleep(10000);
	/// frmWaitForm.CloseForm();
	/// 
	/// </summary>
	/// 
	public class frmWaitForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Used both as the update timer's tick interval and as the polling delay in
		/// ShowFormInThread.
		/// </summary>
		const int TIMER_INTERVAL = 50;
		//------------------------------------
		private string mStatusText = "";
		private string mFormCaption = "Bitte warten ...";
		/// <summary>
		/// Written by CloseForm on the caller's thread and read by UpdateTimer_Tick on the form's
		/// thread, which does the actual closing.
		/// </summary>
		bool mbCloseForm = false;
		bool mbTopMost = false;
        private float mStatusFontHeight = 12;
		/// <summary>
		/// Window handle that is activated after the form closes, so focus goes back to it; zero
		/// means no owner.
		/// </summary>
		private IntPtr mOwner = IntPtr.Zero;
		private string msSql = "";
		/// <summary>
		/// The single shared instance; null means no static wait form is currently open.
		/// </summary>
		private static frmWaitForm ms_frmWait;
		private static System.Threading.Thread ms_oThread;
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.Windows.Forms.Label lblStatusText;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Timer UpdateTimer;
        private System.ComponentModel.IContainer components;
		/// <summary>
		/// Each public constructor sets one of these two actions; OnLoad runs whichever is
		/// non-null.
		/// </summary>
		private System.Action<string> mStringAction;
		private System.Action mDefaultAction;

			//------------------------------------
			#region constructors

			private frmWaitForm()
			{
				//
				// Erforderlich für die Unterstützung des Windows Form-Designers
				//
				InitializeComponent();
				//Create update timer
				UpdateTimer.Interval = TIMER_INTERVAL;
				// Ticks only begin once Application.Run has started the message loop on the form's
				// thread.
				UpdateTimer.Start();
			}

			#endregion
			//------------------------------------
			#region properties

			private float StatusTextFontHeight
			{
				set
				{
					mStatusFontHeight = value;
					Font statusFont = GetFont(mStatusFontHeight);
					lblStatusText.Font = statusFont;
				}
			}

			private string StatusText
			{
				set
				{
					mStatusText = value;
					lblStatusText.Text = mStatusText;
					lblStatusText.Refresh();
				}
			}

			private string FormCaption
			{
				set
				{
					mFormCaption = value;
					this.Text = mFormCaption;
					this.Refresh();
				}
			}

			#endregion
			//------------------------------------
			#region private: common routines

			private Font GetFont(float fFontHeight)
			{
				// Keeps the family and style of the label's current font and changes only its
				// size; for example, a height of 14 gives the same family at 14 points.
				Font baseFont = lblStatusText.Font;
				Font statusFont = new Font(
					baseFont.FontFamily, fFontHeight, baseFont.Style);
				return statusFont;
			}

			//------------------------------------

			//------------------------------------
			#region Event handling
			//------------------------------------

			private void frmWait_Load(object sender, System.EventArgs e)
			{
				InitValues();
			}
			//------------------------------------

			private void frmWait_Shown(object sender, System.EventArgs e)
			{
				Application.DoEvents();
			}

			#endregion
			//------------------------------------

			//------------------------------------
			private void InitValues()
			{
				//Font Auflösung anpassen
				lblStatusText.Font = FontHelper.GetFontFromFont(
					lblStatusText.Font,GlobalSettings.WinFormsDefaultFontName );

				// Builds a new font only when the size differs, e.g. a label at 12 with
				// mStatusFontHeight 12 keeps its font.
				if(	lblStatusText.Font.Size != mStatusFontHeight)
				{
					Font statusFont = GetFont(mStatusFontHeight);
					lblStatusText.Font = statusFont;
				}
				lblStatusText.Text = mStatusText;
				lblStatusText.Refresh();
				this.Text = mFormCaption;
				this.Refresh();
				// Processes pending messages so the repaint happens at once, even inside a tick
				// handler.
				Application.DoEvents();
			}
			//------------------------------------

			#endregion
			//------------------------------------

			//------------------------------------
			#region public: open and close

			private static void ShowForm()
			{
				try
				{
					ms_frmWait = new frmWaitForm();
					if(ms_frmWait != null)
					{
						// Blocks this background thread in a message loop until the form closes.
						Application.Run(ms_frmWait);
					}
				}
				catch (Exception)
				{
				}
			}
			//------------------------------------

			private static void ShowFormInThread()
			{
				try
				{
					if(ms_frmWait != null)
					{
						// A second call while a form is open does nothing, and the later Set calls
						// update the existing form.
						return;
					}
					// A background thread does not keep the process alive; WinForms requires the
					// STA apartment state.
					ms_oThread = new System.Threading.Thread(new System.Threading.ThreadStart(ShowForm));
					ms_oThread.IsBackground = true;
					ms_oThread.SetApartmentState(System.Threading.ApartmentState.STA);
					ms_oThread.Start();
					// Blocks the caller until the instance exists and has a window handle, so the
					// Set calls that follow reach the new form.
					while (ms_frmWait == null || !ms_frmWait.IsHandleCreated)
					{
						System.Threading.Thread.Sleep(TIMER_INTERVAL);
					}
				}
					catch
				{}
			}
			//------------------------------------

			public static void ShowWaitForm(IntPtr owner)
			{
				ShowFormInThread();
				SetOwner(owner);
			}
			//------------------------------------

			public static void ShowWaitForm(string skinName, IntPtr owner)
			{
				ShowFormInThread();
				SetOwner(owner);
			}
			//------------------------------------

			public static void ShowWaitForm(string caption, string statusText)
			{
				ShowFormInThread();
				// Only stores the text; the next timer tick puts it on screen, up to 50 ms later.
				SetStatus(statusText);
				SetCaption(caption);
			}
			//------------------------------------

			public static void ShowWaitForm(string skinName, string caption, string statusText)
			{
				ShowFormInThread();
				SetStatus(statusText);
				SetCaption(caption);
			}
			//------------------------------------

			public static void ShowWaitForm(string skinName, string caption, string statusText, IntPtr owner)
			{
				ShowFormInThread();
				SetStatus(statusText);
				SetCaption(caption);
				SetOwner(owner);
			}
			//------------------------------------

			public static void CloseForm()
			{
				if(ms_frmWait == null)
				{
					return;
				}
				// The form is closed on its own thread by the next tick, not here.
				ms_frmWait.mbCloseForm = true;
				try
				{
					// The statics are cleared at once, so a new ShowWaitForm call can start
					// another form while this one is still closing.
					ms_oThread = null;
					ms_frmWait = null;
				}
				catch
				{
				}
			}
			//------------------------------------
            
			#endregion
			//------------------------------------
			
			//------------------------------------
			#region set values

			public static void SetStatus(string newStatus)
			{
				if(ms_frmWait == null)
				{
					return;
				}
				ms_frmWait.mStatusText = newStatus;
			}
			//------------------------------------

			public static void SetOwner(IntPtr newOwner)
			{
				if(ms_frmWait == null)
				{
					return;
				}
				ms_frmWait.mOwner = newOwner;
			}
			//------------------------------------

			public static void SetCaption(string caption)
			{
				if(ms_frmWait == null)
				{
					return;
				}
				ms_frmWait.mFormCaption = caption;
			}
			//------------------------------------

			public static void SetStatusFontHeight(float height )
			{
				if(ms_frmWait == null)
				{
					return;
				}
				ms_frmWait.mStatusFontHeight = height;
			}
			//------------------------------------

			public static frmWaitForm GetWaitForm()
			{
				return ms_frmWait;
			}
			//------------------------------------

			#endregion
			//------------------------------------
			
			//------------------------------------
			#region: timer

			private void StopTimer()
			{
				if(UpdateTimer != null)
				{
					UpdateTimer.Stop();
				}
			}
			//------------------------------------

			private void UpdateTimer_Tick(object sender, System.EventArgs e)
			{
				if(mbCloseForm == true)
				{
					// Clears TopMost before closing, then brings the owner window to the front.
					TopMost = false;
					StopTimer();
					Close();
					if( mOwner !=  IntPtr.Zero)
					{
						RoutinesWin32.Window ownerWindow = new RoutinesWin32.Window(mOwner);
						ownerWindow.Activate();
					}
				}
				else
				{
					// Each tick copies caption, status text and font height from the fields onto
					// the controls.
					InitValues();
				}
			}
			//------------------------------------

			#endregion
			//------------------------------------

			#region Action and Func style

			public frmWaitForm(System.Action<string> codeToRun,
				string sSqlQuery, 
				string sStatustext,
				string sFormCaption)
			{

				InitializeComponent();

				// The update timer is not started on this path, so the Load handler applies the
				// caption and status only once.
				if (codeToRun == null) 
				{
					throw new ArgumentNullException();
				}

				this.mStringAction = codeToRun;
				this.msSql = sSqlQuery;
				this.mStatusText = sStatustext;
				this.mFormCaption = sFormCaption;

			}

			public frmWaitForm( System.Action codeToRun,
				string sStatustext,
				string sFormCaption)
			{

				InitializeComponent();

				if (codeToRun == null) 
				{
					throw new ArgumentNullException();
				}

				this.mDefaultAction = codeToRun;
				this.mStatusText = sStatustext;
				this.mFormCaption = sFormCaption;

			}

			/// <summary>
			/// base.OnLoad raises Load first, so InitValues applies the initial texts before the
			/// action starts on the thread pool.
			/// </summary>
			protected override void OnLoad(EventArgs e)
			{
				base.OnLoad(e);

				if( mStringAction != null)
				{
				System.Threading.Tasks.Task.Factory.StartNew(() =>
				{ 
					// The stored query string is the action's only argument.
					mStringAction(msSql);

				}).ContinueWith(t =>
				{
					// A failed action closes the form with Abort, which ShowDialog returns to the
					// caller.
					if (t.IsFaulted)
					{
						this.DialogResult = DialogResult.Abort;
					}
					// The continuation runs on the form's UI synchronization context, so it can
					// close the form from there.
					this.Close();
				}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
				}

				if( mDefaultAction != null)
				{
				System.Threading.Tasks.Task.Factory.StartNew(() =>
				{
				mDefaultAction();
				}).ContinueWith(t =>
				{
					if (t.IsFaulted)
					{
						this.DialogResult = DialogResult.Abort;
					}
					this.Close();
				}, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
				}
			}

			#endregion
			//------------------------------------

			#region Windows Form Designer generated code
			/// <summary>
			/// Die verwendeten Ressourcen bereinigen.
			/// </summary>
			protected override void Dispose( bool disposing )
			{
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}


			/// <summary>
			/// Erforderliche Methode für die Designerunterstützung. 
			/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
			/// </summary>
			private void InitializeComponent()
			{
				this.components = new System.ComponentModel.Container();
                this.lblStatusText = new System.Windows.Forms.Label();
                this.progressBar1 = new System.Windows.Forms.ProgressBar();
                this.UpdateTimer = new System.Windows.Forms.Timer( this.components );
                this.SuspendLayout();
                // 
                // lblStatusText
                // 
                this.lblStatusText.AutoSize = true;
                this.lblStatusText.Font = new System.Drawing.Font( "Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( ( byte )( 0 ) ) );
                this.lblStatusText.Location = new System.Drawing.Point( 2, 7 );
                this.lblStatusText.Name = "lblStatusText";
                this.lblStatusText.Size = new System.Drawing.Size( 0, 20 );
                this.lblStatusText.TabIndex = 37;
                // 
                // progressBar1
                // 
                this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
                this.progressBar1.Location = new System.Drawing.Point( 0, 32 );
                this.progressBar1.MarqueeAnimationSpeed = 50;
                this.progressBar1.Name = "progressBar1";
                this.progressBar1.Size = new System.Drawing.Size( 267, 24 );
                this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
                this.progressBar1.TabIndex = 38;
                // 
                // UpdateTimer
                // 
                this.UpdateTimer.Interval = 50;
                this.UpdateTimer.Tick += new System.EventHandler( this.UpdateTimer_Tick );
                // 
                // frmWaitForm
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size( 267, 56 );
                this.ControlBox = false;
                this.Controls.Add( this.progressBar1 );
                this.Controls.Add( this.lblStatusText );
                this.Font = new System.Drawing.Font( "Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( ( byte )( 0 ) ) );
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "frmWaitForm";
                this.ShowIcon = false;
                this.ShowInTaskbar = false;
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                this.Text = "bitte warten ...";
                this.TopMost = true;
                this.Load += new System.EventHandler( this.frmWait_Load );
                this.Shown += new System.EventHandler( this.frmWait_Shown );
                this.ResumeLayout( false );
                this.PerformLayout();

			}
			#endregion
		}
	}
