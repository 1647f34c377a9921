/*
 * Implements a settings dialog that edits a Config and shows a live Direct3D preview of four
 * balls. The controls hold every option: SetConfig copies a Config into them, GetConfig reads them
 * back into a new Config, and WriteConfig saves that snapshot. InitializeGraphics creates a device
 * that draws into pictureBoxPreview, and timer1 calls Render every 10 ms. Render reads the
 * trackbars and gem controls directly on each frame instead of going through Config. Mouse input
 * on the preview turns the camera, changes pitch, field of view and ball counts, and drag and drop
 * swaps gem materials, cube faces and floor sources. SetConfig must run before InitializeGraphics,
 * because device setup calls GetConfig, which copies some fields from the stored cfg.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace DRATATIA
{
	/// <summary>
	/// The controls are both the editable settings and the live preview state, so the preview
	/// changes as soon as a slider moves, without any apply step.
	/// </summary>
	public class FormOptions: Form {
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.LinkLabel linkLabelHome;
		private System.Windows.Forms.TextBox textBoxImageFile;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBoxPreview;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private GemControl gemControlGem1;
		private GemControl gemControlGem2;
		private GemControl gemControlGem3;
		private GemControl gemControlGem4;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.CheckBox checkBoxBloomFilterEnable;
		private System.Windows.Forms.CheckBox checkBoxAntiAliasEnable;
		/// <summary>
		/// Angle and fov trackbars store hundredths of a degree, and the brightness and reflect
		/// trackbars store percent; Render and GetConfig divide by 100.
		/// </summary>
		public System.Windows.Forms.TrackBar trackBarFloorBright;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label labelFloorBright;
		public System.Windows.Forms.TrackBar trackBarBgBright;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label labelBgBright;
		private System.Windows.Forms.Button buttonGold;
		private System.Windows.Forms.Button buttonGlass;
		private System.Windows.Forms.Button buttonSilver;
		private System.Windows.Forms.Button buttonAlumi;
		private System.Windows.Forms.Button buttonIron;
		private System.Windows.Forms.Button buttonCrystal;
		private System.Windows.Forms.Button buttonCopper;
		private System.Windows.Forms.Button buttonDiamond;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TabControl tabControlBgImage;
		private System.Windows.Forms.TabPage tabPageCubeMap;
		private System.Windows.Forms.TabPage tabPageSixImage;
		private System.Windows.Forms.PictureBox pictureBoxNegX;
		private System.Windows.Forms.PictureBox pictureBoxPosX;
		private System.Windows.Forms.PictureBox pictureBoxPosY;
		private System.Windows.Forms.PictureBox pictureBoxNegY;
		private System.Windows.Forms.PictureBox pictureBoxPosZ;
		private System.Windows.Forms.PictureBox pictureBoxNegZ;
		private System.Windows.Forms.PictureBox pictureBoxCubeMap;
		private System.Windows.Forms.PictureBox pictureBoxFloorImage;
		private System.Windows.Forms.TabControl tabControlFloorImage;
		private System.Windows.Forms.TabPage tabPageFile;
		private System.Windows.Forms.TabPage tabPageDesktop;
		private System.Windows.Forms.TextBox textBoxCubeFile;
		private System.Windows.Forms.PictureBox pictureBoxDesktop;
		private System.Windows.Forms.Panel panelPosY;
		private System.Windows.Forms.Panel panelNegX;
		private System.Windows.Forms.Panel panelPosZ;
		private System.Windows.Forms.Panel panelPosX;
		private System.Windows.Forms.Panel panelNegZ;
		private System.Windows.Forms.Panel panelNegY;
		public System.Windows.Forms.TrackBar trackBarRepeatCount;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label labelRepeatCount;
		private System.Windows.Forms.Panel panelCubeMap;
		private System.Windows.Forms.TextBox textBoxPosX;
		private System.Windows.Forms.TextBox textBoxNegX;
		private System.Windows.Forms.TextBox textBoxNegY;
		private System.Windows.Forms.TextBox textBoxPosY;
		private System.Windows.Forms.TextBox textBoxNegZ;
		private System.Windows.Forms.TextBox textBoxPosZ;
		/// <summary>
		/// Holds the four gem editors in tab order, so index i here, tab i in tabControlGems, ball
		/// i in the scene and ball_count[i] all refer to the same gem.
		/// </summary>
		private GemControl[] GemControlList;
		/// <summary>
		/// The six cube-face arrays are parallel and ordered PosX, NegX, PosY, NegY, PosZ, NegZ,
		/// which matches the Tag strings "0".."5" on the face panels, picture boxes and text boxes.
		/// </summary>
		private System.Windows.Forms.TextBox[] SixImageTextBoxList;
		private System.Windows.Forms.PictureBox[] SixImagePictureBoxList;
		private System.Windows.Forms.Label[] SixImageLabelList;
		private string[] SixImageNameList;
		private System.Windows.Forms.NumericUpDown[] GemNumericUpDownList;
		private System.Windows.Forms.TabControl tabControlGems;
		private System.Windows.Forms.Label labelCubeMap;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Label labelPosX;
		private System.Windows.Forms.Label labelNegX;
		private System.Windows.Forms.Label labelPosY;
		private System.Windows.Forms.Label labelNegY;
		private System.Windows.Forms.Label labelPosZ;
		private System.Windows.Forms.Label labelNegZ;
		private System.Windows.Forms.Button buttonBrass;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		public System.Windows.Forms.NumericUpDown numericUpDownGem1Count;
		public System.Windows.Forms.NumericUpDown numericUpDownGem2Count;
		public System.Windows.Forms.NumericUpDown numericUpDownGem3Count;
		public System.Windows.Forms.NumericUpDown numericUpDownGem4Count;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBoxTotalCount;
		private System.Windows.Forms.CheckBox checkBoxDispFps;
		private System.Windows.Forms.Label labelFloorReflect;
		private System.Windows.Forms.Label label9;
		public System.Windows.Forms.TrackBar trackBarFloorReflect;
		private System.Windows.Forms.TabPage tabPageFolder;
		private System.Windows.Forms.Label labelFloorFolder;
		private System.Windows.Forms.PictureBox pictureBoxFloorFolder;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.TextBox textBoxFloorFolder;
		private System.Windows.Forms.ComboBox comboBoxUpdateInterval;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.CheckBox checkBoxShuffle;
		private System.Windows.Forms.Button buttonDumpBallInfo;
		private System.Windows.Forms.Button buttonRed;
		private System.Windows.Forms.Button buttonYellow;
		private System.Windows.Forms.Button buttonGreen;
		private System.Windows.Forms.Button buttonCyan;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.CheckBox checkBoxDesktopCamera;
		private System.Windows.Forms.Label label11;
		public System.Windows.Forms.TrackBar trackBarHFov;
		private System.Windows.Forms.Label labelHFov;
		private System.Windows.Forms.Label label14;
		public System.Windows.Forms.TrackBar trackBarPitch;
		private System.Windows.Forms.Label labelPitch;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Button buttonOrange;
		private System.Windows.Forms.Button buttonPurple;
		private System.Windows.Forms.Button buttonPink;
		private System.Windows.Forms.Button buttonBlack;
		private System.Windows.Forms.Button buttonBlue;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.RadioButton radioButtonMultiMonitorEach;
		private System.Windows.Forms.RadioButton radioButtonMultiMonitorUnited;
		private System.Windows.Forms.Label labelFloorImage;
		/// <summary>
		/// The Config last passed to SetConfig, kept so GetConfig can carry over the check colours
		/// and dispMouseInfo, which have no control on this form.
		/// </summary>
		private Config cfg;
		private FolderLoader folderLoader;
		private uint last_tick;
		/// <summary>
		/// A 16-bit phase counter for the camera distance wobble; Render adds 65536 every 30
		/// seconds and masks with 0xffff.
		/// </summary>
		private int distance_cnt;
		/// <summary>
		/// fps is recomputed about once a second from the accumulated milliseconds and frame count
		/// in the next two fields.
		/// </summary>
		private float fps;
		private int fps_tick_acc;
		private int fps_tick_cnt;
		/// <summary>
		/// Tick of the last folder-image swap; it is set in the constructor so the first swap waits
		/// one full interval.
		/// </summary>
		private uint last_image_tick;
		private int anim_delay_tick;
		/// <summary>
		/// Camera yaw speed in units where 1.0 is one full turn every 30 seconds; Render eases it
		/// back toward 1.0 after a mouse drag has changed it.
		/// </summary>
		private float rotate_speed;
		/// <summary>
		/// The ball the camera drifts toward; it follows the selected gem tab or a double-clicked
		/// ball.
		/// </summary>
		private int targetBallIndex;
		/// <summary>
		/// Thumbnail of the current folder image, drawn by pictureBoxFloorFolder_Paint; it is
		/// replaced and disposed in Render.
		/// </summary>
		private Bitmap thumbBmp;
		/// <summary>
		/// Aspect-fitted copy of the chosen floor image file, drawn centred by
		/// pictureBoxFloorImage_Paint.
		/// </summary>
		private Image floorImage;
		private Point drag_pos;
		/// <summary>
		/// Last mouse position and tick on the preview, used to turn pointer movement into deltas
		/// and a rotation speed.
		/// </summary>
		private Vector2 lastPoint;
		private uint lastDragTick;
		private bool isDrag;
		/// <summary>
		/// The gem's own settings saved while a preset button is hovered, so MouseLeave can put
		/// them back; null means nothing to restore.
		/// </summary>
		private BallInfo mouseOverBallInfo;
		private PresentParameters presentParams = new PresentParameters();
		private Scene scene = new Scene();
		/// <summary>
		/// True until the first Render, so the first frame counts as 0 ms elapsed instead of the
		/// time since the process started.
		/// </summary>
		private bool first = true;
		/// <summary>
		/// Index of the cube face where the left button went down, or -1 before any press; it
		/// becomes the drag payload.
		/// </summary>
		private int drag_index = -1;
		/// <summary>
		/// Gem index whose material shows a hovered preset; Render skips that index so it does not
		/// overwrite the preview with the control values.
		/// </summary>
		private int mouseOverBallIndex = -1;

		/// <summary>
		/// Builds the controls, captures the primary screen for the desktop floor option, fills the
		/// index lists and colours the preset buttons from their presets.
		/// </summary>
		public FormOptions() {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// Lists the screens to the debug output only; nothing else uses the loop.
			foreach( Screen scr in Screen.AllScreens) {
				System.Diagnostics.Debug.WriteLine( scr.ToString() );
			}
			// plain screen capture
			Bitmap bmp = ScreenCapture.getScreenImage(Screen.PrimaryScreen);
			// The same bitmap goes to the scene and to the desktop thumbnail, so neither may
			// dispose it while the other still uses it.
			scene.desktop = bmp;
			pictureBoxDesktop.Image = bmp;
			GemControlList = new GemControl[] {
				gemControlGem1, gemControlGem2, gemControlGem3, gemControlGem4
			};
			// The order here must stay PosX, NegX, PosY, NegY, PosZ, NegZ to match the Tag values
			// and the face order passed to scene.LoadCubeImage.
			SixImageTextBoxList = new TextBox[] { textBoxPosX,textBoxNegX,textBoxPosY,textBoxNegY,textBoxPosZ,textBoxNegZ, };
			SixImagePictureBoxList = new PictureBox[] { pictureBoxPosX, pictureBoxNegX,pictureBoxPosY, pictureBoxNegY,pictureBoxPosZ, pictureBoxNegZ,  };
			// Face names used only in the file dialog title of SixImage_DoubleClick, in the same
			// index order.
			SixImageNameList = new string[]{ "右面","左面","上面","下面", "正面","背面" };
			SixImageLabelList = new Label[] { labelPosX, labelNegX, labelPosY, labelNegY, labelPosZ, labelNegZ };
			GemNumericUpDownList = new NumericUpDown[]{numericUpDownGem1Count,   numericUpDownGem2Count,   numericUpDownGem3Count,   numericUpDownGem4Count };
			Button[] presets = new Button[] {
				buttonGold,
				buttonSilver,
				buttonCopper,
				buttonIron,
				buttonBrass,
				buttonAlumi,
				buttonGlass,
				buttonCrystal,
				buttonDiamond,
				buttonRed,
				buttonYellow,
				buttonGreen,
				buttonCyan,
				buttonOrange,
				buttonPurple,
				buttonPink,
				buttonBlack,
				buttonBlue
			};
			// Each button's Tag is the preset index, so the designer Tag strings must parse as
			// integers or the constructor throws.
			foreach( Button btn in presets) {
				int i = int.Parse( (string)btn.Tag);
				BallInfo bi = BallInfo.GetPreset(i);
				Color col = bi.color.GetColor();
				// Approximates how bright the ball looks: diffuse plus 0.6 of reflect plus 0.8 of
				// refract, capped at 1. For example diffuse 0.5 and reflect 0.5 give 0.8, so a red
				// channel of 200 shows as 160.
				float diff = bi.diffuse + bi.reflect * 0.6f + bi.refract * 0.8f;
				diff = Math.Min(diff, 1.0f);
				col = Color.FromArgb( (int)(col.R*diff),(int)(col.G*diff),(int)(col.B*diff));
				btn.BackColor = col;
				// Presets with noticeable refraction switch to dark text so the label stays
				// readable on the button colour.
				if ( bi.refract > 0.1f) {
					btn.ForeColor = Color.FromArgb(32,32,32);
				}
			}
			// The combo index is cast to Config.UpdateInterval in GetConfig and used to index
			// Config.UpdateIntervalFrame in Render, so these names must stay in the same order as
			// both.
			comboBoxUpdateInterval.Items.AddRange( Config.UpdateIntervalName);
			// The wheel handler is attached here rather than in the designer code.
			this.MouseWheel += new MouseEventHandler(FormOptions_MouseWheel);
			last_image_tick = (uint)Environment.TickCount;
		}

		/// <summary>
		/// Zooms the preview with the wheel: one notch (Delta 120) subtracts 200 hundredths, so the
		/// horizontal fov narrows by 2 degrees.
		/// </summary>
		private void FormOptions_MouseWheel(object sender, MouseEventArgs e) {
			// Ignores wheel input while the dialog is hidden.
			if ( !Visible ) {
				return;
			}
			float fov = trackBarHFov.Value;
			fov -= 200f * e.Delta / 120f;
			// Clamps to the trackbar's own 500..17500 range first, because assigning an
			// out-of-range TrackBar.Value throws.
			fov = Math.Min( Math.Max( 500, fov), 17500);
			trackBarHFov.Value = (int)fov;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Only managed disposal releases the designer container that owns timer1 and toolTip1.
			if ( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOptions));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.linkLabelHome = new System.Windows.Forms.LinkLabel();
			this.textBoxImageFile = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBoxPreview = new System.Windows.Forms.PictureBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.tabControlGems = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.gemControlGem1 = new DRATATIA.GemControl();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.gemControlGem2 = new DRATATIA.GemControl();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.gemControlGem3 = new DRATATIA.GemControl();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.gemControlGem4 = new DRATATIA.GemControl();
			this.checkBoxBloomFilterEnable = new System.Windows.Forms.CheckBox();
			this.checkBoxAntiAliasEnable = new System.Windows.Forms.CheckBox();
			this.trackBarFloorBright = new System.Windows.Forms.TrackBar();
			this.label7 = new System.Windows.Forms.Label();
			this.labelFloorBright = new System.Windows.Forms.Label();
			this.trackBarBgBright = new System.Windows.Forms.TrackBar();
			this.label8 = new System.Windows.Forms.Label();
			this.labelBgBright = new System.Windows.Forms.Label();
			this.buttonGold = new System.Windows.Forms.Button();
			this.buttonGlass = new System.Windows.Forms.Button();
			this.buttonSilver = new System.Windows.Forms.Button();
			this.buttonAlumi = new System.Windows.Forms.Button();
			this.buttonIron = new System.Windows.Forms.Button();
			this.buttonCrystal = new System.Windows.Forms.Button();
			this.buttonCopper = new System.Windows.Forms.Button();
			this.buttonDiamond = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelFloorReflect = new System.Windows.Forms.Label();
			this.trackBarFloorReflect = new System.Windows.Forms.TrackBar();
			this.labelRepeatCount = new System.Windows.Forms.Label();
			this.trackBarRepeatCount = new System.Windows.Forms.TrackBar();
			this.label1 = new System.Windows.Forms.Label();
			this.tabControlFloorImage = new System.Windows.Forms.TabControl();
			this.tabPageDesktop = new System.Windows.Forms.TabPage();
			this.pictureBoxDesktop = new System.Windows.Forms.PictureBox();
			this.tabPageFile = new System.Windows.Forms.TabPage();
			this.labelFloorImage = new System.Windows.Forms.Label();
			this.pictureBoxFloorImage = new System.Windows.Forms.PictureBox();
			this.tabPageFolder = new System.Windows.Forms.TabPage();
			this.comboBoxUpdateInterval = new System.Windows.Forms.ComboBox();
			this.labelFloorFolder = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.pictureBoxFloorFolder = new System.Windows.Forms.PictureBox();
			this.checkBoxShuffle = new System.Windows.Forms.CheckBox();
			this.label9 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.tabControlBgImage = new System.Windows.Forms.TabControl();
			this.tabPageCubeMap = new System.Windows.Forms.TabPage();
			this.panelCubeMap = new System.Windows.Forms.Panel();
			this.labelCubeMap = new System.Windows.Forms.Label();
			this.pictureBoxCubeMap = new System.Windows.Forms.PictureBox();
			this.tabPageSixImage = new System.Windows.Forms.TabPage();
			this.panelNegY = new System.Windows.Forms.Panel();
			this.labelNegY = new System.Windows.Forms.Label();
			this.pictureBoxNegY = new System.Windows.Forms.PictureBox();
			this.panelNegZ = new System.Windows.Forms.Panel();
			this.labelNegZ = new System.Windows.Forms.Label();
			this.pictureBoxNegZ = new System.Windows.Forms.PictureBox();
			this.panelPosX = new System.Windows.Forms.Panel();
			this.labelPosX = new System.Windows.Forms.Label();
			this.pictureBoxPosX = new System.Windows.Forms.PictureBox();
			this.panelPosZ = new System.Windows.Forms.Panel();
			this.labelPosZ = new System.Windows.Forms.Label();
			this.pictureBoxPosZ = new System.Windows.Forms.PictureBox();
			this.panelNegX = new System.Windows.Forms.Panel();
			this.labelNegX = new System.Windows.Forms.Label();
			this.pictureBoxNegX = new System.Windows.Forms.PictureBox();
			this.panelPosY = new System.Windows.Forms.Panel();
			this.labelPosY = new System.Windows.Forms.Label();
			this.pictureBoxPosY = new System.Windows.Forms.PictureBox();
			this.textBoxCubeFile = new System.Windows.Forms.TextBox();
			this.textBoxPosX = new System.Windows.Forms.TextBox();
			this.textBoxNegX = new System.Windows.Forms.TextBox();
			this.textBoxNegY = new System.Windows.Forms.TextBox();
			this.textBoxPosY = new System.Windows.Forms.TextBox();
			this.textBoxNegZ = new System.Windows.Forms.TextBox();
			this.textBoxPosZ = new System.Windows.Forms.TextBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.buttonBrass = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.numericUpDownGem1Count = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownGem2Count = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownGem3Count = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownGem4Count = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxTotalCount = new System.Windows.Forms.TextBox();
			this.checkBoxDispFps = new System.Windows.Forms.CheckBox();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.textBoxFloorFolder = new System.Windows.Forms.TextBox();
			this.buttonDumpBallInfo = new System.Windows.Forms.Button();
			this.buttonRed = new System.Windows.Forms.Button();
			this.buttonYellow = new System.Windows.Forms.Button();
			this.buttonGreen = new System.Windows.Forms.Button();
			this.buttonCyan = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.buttonBlue = new System.Windows.Forms.Button();
			this.buttonBlack = new System.Windows.Forms.Button();
			this.buttonPink = new System.Windows.Forms.Button();
			this.buttonPurple = new System.Windows.Forms.Button();
			this.buttonOrange = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.checkBoxDesktopCamera = new System.Windows.Forms.CheckBox();
			this.label11 = new System.Windows.Forms.Label();
			this.trackBarHFov = new System.Windows.Forms.TrackBar();
			this.labelHFov = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.trackBarPitch = new System.Windows.Forms.TrackBar();
			this.labelPitch = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.radioButtonMultiMonitorEach = new System.Windows.Forms.RadioButton();
			this.radioButtonMultiMonitorUnited = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).BeginInit();
			this.tabControlGems.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarFloorBright)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarBgBright)).BeginInit();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarFloorReflect)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarRepeatCount)).BeginInit();
			this.tabControlFloorImage.SuspendLayout();
			this.tabPageDesktop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDesktop)).BeginInit();
			this.tabPageFile.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFloorImage)).BeginInit();
			this.tabPageFolder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFloorFolder)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.tabControlBgImage.SuspendLayout();
			this.tabPageCubeMap.SuspendLayout();
			this.panelCubeMap.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxCubeMap)).BeginInit();
			this.tabPageSixImage.SuspendLayout();
			this.panelNegY.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxNegY)).BeginInit();
			this.panelNegZ.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxNegZ)).BeginInit();
			this.panelPosX.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPosX)).BeginInit();
			this.panelPosZ.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPosZ)).BeginInit();
			this.panelNegX.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxNegX)).BeginInit();
			this.panelPosY.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPosY)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownGem1Count)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownGem2Count)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownGem3Count)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownGem4Count)).BeginInit();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarHFov)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarPitch)).BeginInit();
			this.groupBox6.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(624, 504);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(91, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(624, 536);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(91, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "ｷｬﾝｾﾙ";
			// 
			// linkLabelHome
			// 
			this.linkLabelHome.Location = new System.Drawing.Point(592, 472);
			this.linkLabelHome.Name = "linkLabelHome";
			this.linkLabelHome.Size = new System.Drawing.Size(152, 23);
			this.linkLabelHome.TabIndex = 18;
			this.linkLabelHome.TabStop = true;
			this.linkLabelHome.Text = "http://www.lorvovel.example/";
			this.linkLabelHome.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.linkLabelHome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelHome_LinkClicked);
			// 
			// textBoxImageFile
			// 
			this.textBoxImageFile.Location = new System.Drawing.Point(768, 16);
			this.textBoxImageFile.Name = "textBoxImageFile";
			this.textBoxImageFile.Size = new System.Drawing.Size(256, 19);
			this.textBoxImageFile.TabIndex = 5;
			this.textBoxImageFile.Text = "*";
			this.textBoxImageFile.TextChanged += new System.EventHandler(this.textBoxImageFile_TextChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(592, 424);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(152, 16);
			this.label2.TabIndex = 22;
			this.label2.Text = "Lorvovel\'s Gems Screensaver";
			this.label2.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// pictureBoxPreview
			// 
			this.pictureBoxPreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBoxPreview.Location = new System.Drawing.Point(152, 312);
			this.pictureBoxPreview.Name = "pictureBoxPreview";
			this.pictureBoxPreview.Size = new System.Drawing.Size(440, 248);
			this.pictureBoxPreview.TabIndex = 13;
			this.pictureBoxPreview.TabStop = false;
			this.pictureBoxPreview.DoubleClick += new System.EventHandler(this.pictureBoxPreview_DoubleClick);
			this.pictureBoxPreview.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxPreview_MouseDown);
			this.pictureBoxPreview.MouseEnter += new System.EventHandler(this.pictureBoxPreview_MouseEnter);
			this.pictureBoxPreview.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxPreview_MouseMove);
			this.pictureBoxPreview.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxPreview_MouseUp);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 10;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// colorDialog1
			// 
			this.colorDialog1.FullOpen = true;
			// 
			// tabControlGems
			// 
			this.tabControlGems.AllowDrop = true;
			this.tabControlGems.Controls.Add(this.tabPage1);
			this.tabControlGems.Controls.Add(this.tabPage2);
			this.tabControlGems.Controls.Add(this.tabPage3);
			this.tabControlGems.Controls.Add(this.tabPage4);
			this.tabControlGems.Location = new System.Drawing.Point(8, 48);
			this.tabControlGems.Name = "tabControlGems";
			this.tabControlGems.SelectedIndex = 0;
			this.tabControlGems.Size = new System.Drawing.Size(240, 256);
			this.tabControlGems.TabIndex = 6;
			this.tabControlGems.SelectedIndexChanged += new System.EventHandler(this.tabControlGems_SelectedIndexChanged);
			this.tabControlGems.DragDrop += new System.Windows.Forms.DragEventHandler(this.tabControlGems_DragDrop);
			this.tabControlGems.DragOver += new System.Windows.Forms.DragEventHandler(this.tabControlGems_DragOver);
			this.tabControlGems.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tabControlGems_MouseMove);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.gemControlGem1);
			this.tabPage1.Location = new System.Drawing.Point(4, 21);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(232, 231);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Gem1 ";
			// 
			// gemControlGem1
			// 
			this.gemControlGem1.Location = new System.Drawing.Point(0, 0);
			this.gemControlGem1.Name = "gemControlGem1";
			this.gemControlGem1.Size = new System.Drawing.Size(240, 224);
			this.gemControlGem1.TabIndex = 0;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.gemControlGem2);
			this.tabPage2.Location = new System.Drawing.Point(4, 21);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(232, 231);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Gem2 ";
			// 
			// gemControlGem2
			// 
			this.gemControlGem2.Location = new System.Drawing.Point(0, 0);
			this.gemControlGem2.Name = "gemControlGem2";
			this.gemControlGem2.Size = new System.Drawing.Size(232, 224);
			this.gemControlGem2.TabIndex = 0;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.gemControlGem3);
			this.tabPage3.Location = new System.Drawing.Point(4, 21);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(232, 231);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Gem3 ";
			// 
			// gemControlGem3
			// 
			this.gemControlGem3.Location = new System.Drawing.Point(0, 0);
			this.gemControlGem3.Name = "gemControlGem3";
			this.gemControlGem3.Size = new System.Drawing.Size(232, 224);
			this.gemControlGem3.TabIndex = 0;
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.gemControlGem4);
			this.tabPage4.Location = new System.Drawing.Point(4, 21);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(232, 231);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "Gem4 ";
			// 
			// gemControlGem4
			// 
			this.gemControlGem4.Location = new System.Drawing.Point(0, 0);
			this.gemControlGem4.Name = "gemControlGem4";
			this.gemControlGem4.Size = new System.Drawing.Size(232, 224);
			this.gemControlGem4.TabIndex = 0;
			// 
			// checkBoxBloomFilterEnable
			// 
			this.checkBoxBloomFilterEnable.AutoSize = true;
			this.checkBoxBloomFilterEnable.Location = new System.Drawing.Point(600, 336);
			this.checkBoxBloomFilterEnable.Name = "checkBoxBloomFilterEnable";
			this.checkBoxBloomFilterEnable.Size = new System.Drawing.Size(63, 16);
			this.checkBoxBloomFilterEnable.TabIndex = 15;
			this.checkBoxBloomFilterEnable.Text = "ブルーム";
			// 
			// checkBoxAntiAliasEnable
			// 
			this.checkBoxAntiAliasEnable.AutoSize = true;
			this.checkBoxAntiAliasEnable.Location = new System.Drawing.Point(600, 312);
			this.checkBoxAntiAliasEnable.Name = "checkBoxAntiAliasEnable";
			this.checkBoxAntiAliasEnable.Size = new System.Drawing.Size(94, 16);
			this.checkBoxAntiAliasEnable.TabIndex = 14;
			this.checkBoxAntiAliasEnable.Text = "アンチエイリアス";
			// 
			// trackBarFloorBright
			// 
			this.trackBarFloorBright.AutoSize = false;
			this.trackBarFloorBright.Location = new System.Drawing.Point(48, 192);
			this.trackBarFloorBright.Maximum = 100;
			this.trackBarFloorBright.Name = "trackBarFloorBright";
			this.trackBarFloorBright.Size = new System.Drawing.Size(152, 32);
			this.trackBarFloorBright.TabIndex = 3;
			this.trackBarFloorBright.TickFrequency = 10;
			this.trackBarFloorBright.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackBarFloorBright.Value = 100;
			this.trackBarFloorBright.ValueChanged += new System.EventHandler(this.trackBarFloorBright_ValueChanged);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(16, 200);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(32, 23);
			this.label7.TabIndex = 42;
			this.label7.Text = "明度";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelFloorBright
			// 
			this.labelFloorBright.Location = new System.Drawing.Point(200, 200);
			this.labelFloorBright.Name = "labelFloorBright";
			this.labelFloorBright.Size = new System.Drawing.Size(32, 23);
			this.labelFloorBright.TabIndex = 43;
			this.labelFloorBright.Text = "100%";
			this.labelFloorBright.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// trackBarBgBright
			// 
			this.trackBarBgBright.AutoSize = false;
			this.trackBarBgBright.Location = new System.Drawing.Point(40, 192);
			this.trackBarBgBright.Maximum = 100;
			this.trackBarBgBright.Name = "trackBarBgBright";
			this.trackBarBgBright.Size = new System.Drawing.Size(152, 32);
			this.trackBarBgBright.TabIndex = 2;
			this.trackBarBgBright.TickFrequency = 10;
			this.trackBarBgBright.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackBarBgBright.Value = 100;
			this.trackBarBgBright.ValueChanged += new System.EventHandler(this.trackBarBgBright_ValueChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 200);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(32, 23);
			this.label8.TabIndex = 48;
			this.label8.Text = "明度";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelBgBright
			// 
			this.labelBgBright.Location = new System.Drawing.Point(192, 200);
			this.labelBgBright.Name = "labelBgBright";
			this.labelBgBright.Size = new System.Drawing.Size(32, 23);
			this.labelBgBright.TabIndex = 49;
			this.labelBgBright.Text = "100%";
			this.labelBgBright.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// buttonGold
			// 
			this.buttonGold.Location = new System.Drawing.Point(8, 16);
			this.buttonGold.Name = "buttonGold";
			this.buttonGold.Size = new System.Drawing.Size(40, 23);
			this.buttonGold.TabIndex = 0;
			this.buttonGold.Tag = "0";
			this.buttonGold.Text = "金";
			this.buttonGold.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonGold.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonGold.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonGlass
			// 
			this.buttonGlass.Location = new System.Drawing.Point(8, 16);
			this.buttonGlass.Name = "buttonGlass";
			this.buttonGlass.Size = new System.Drawing.Size(40, 23);
			this.buttonGlass.TabIndex = 0;
			this.buttonGlass.Tag = "6";
			this.buttonGlass.Text = "ガラス";
			this.buttonGlass.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonGlass.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonGlass.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonSilver
			// 
			this.buttonSilver.Location = new System.Drawing.Point(48, 16);
			this.buttonSilver.Name = "buttonSilver";
			this.buttonSilver.Size = new System.Drawing.Size(40, 23);
			this.buttonSilver.TabIndex = 1;
			this.buttonSilver.Tag = "1";
			this.buttonSilver.Text = "銀";
			this.buttonSilver.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonSilver.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonSilver.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonAlumi
			// 
			this.buttonAlumi.Location = new System.Drawing.Point(88, 40);
			this.buttonAlumi.Name = "buttonAlumi";
			this.buttonAlumi.Size = new System.Drawing.Size(40, 23);
			this.buttonAlumi.TabIndex = 5;
			this.buttonAlumi.Tag = "5";
			this.buttonAlumi.Text = "アルミ";
			this.buttonAlumi.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonAlumi.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonAlumi.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonIron
			// 
			this.buttonIron.Location = new System.Drawing.Point(8, 40);
			this.buttonIron.Name = "buttonIron";
			this.buttonIron.Size = new System.Drawing.Size(40, 23);
			this.buttonIron.TabIndex = 3;
			this.buttonIron.Tag = "2";
			this.buttonIron.Text = "鉄";
			this.buttonIron.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonIron.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonIron.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonCrystal
			// 
			this.buttonCrystal.Location = new System.Drawing.Point(48, 16);
			this.buttonCrystal.Name = "buttonCrystal";
			this.buttonCrystal.Size = new System.Drawing.Size(40, 23);
			this.buttonCrystal.TabIndex = 1;
			this.buttonCrystal.Tag = "7";
			this.buttonCrystal.Text = "水晶";
			this.buttonCrystal.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonCrystal.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonCrystal.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonCopper
			// 
			this.buttonCopper.Location = new System.Drawing.Point(88, 16);
			this.buttonCopper.Name = "buttonCopper";
			this.buttonCopper.Size = new System.Drawing.Size(40, 23);
			this.buttonCopper.TabIndex = 2;
			this.buttonCopper.Tag = "3";
			this.buttonCopper.Text = "銅";
			this.buttonCopper.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonCopper.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonCopper.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonDiamond
			// 
			this.buttonDiamond.Location = new System.Drawing.Point(88, 16);
			this.buttonDiamond.Name = "buttonDiamond";
			this.buttonDiamond.Size = new System.Drawing.Size(40, 23);
			this.buttonDiamond.TabIndex = 2;
			this.buttonDiamond.Tag = "8";
			this.buttonDiamond.Text = "ダイヤ";
			this.buttonDiamond.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonDiamond.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonDiamond.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.labelFloorReflect);
			this.groupBox1.Controls.Add(this.trackBarFloorReflect);
			this.groupBox1.Controls.Add(this.labelRepeatCount);
			this.groupBox1.Controls.Add(this.labelFloorBright);
			this.groupBox1.Controls.Add(this.trackBarRepeatCount);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.trackBarFloorBright);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.tabControlFloorImage);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Location = new System.Drawing.Point(256, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(240, 296);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "床画像";
			// 
			// labelFloorReflect
			// 
			this.labelFloorReflect.Location = new System.Drawing.Point(200, 264);
			this.labelFloorReflect.Name = "labelFloorReflect";
			this.labelFloorReflect.Size = new System.Drawing.Size(32, 23);
			this.labelFloorReflect.TabIndex = 59;
			this.labelFloorReflect.Text = "100%";
			this.labelFloorReflect.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// trackBarFloorReflect
			// 
			this.trackBarFloorReflect.AutoSize = false;
			this.trackBarFloorReflect.Location = new System.Drawing.Point(48, 256);
			this.trackBarFloorReflect.Maximum = 100;
			this.trackBarFloorReflect.Name = "trackBarFloorReflect";
			this.trackBarFloorReflect.Size = new System.Drawing.Size(152, 32);
			this.trackBarFloorReflect.TabIndex = 5;
			this.trackBarFloorReflect.TickFrequency = 10;
			this.trackBarFloorReflect.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackBarFloorReflect.Value = 100;
			this.trackBarFloorReflect.ValueChanged += new System.EventHandler(this.trackBarFloorReflect_ValueChanged);
			// 
			// labelRepeatCount
			// 
			this.labelRepeatCount.Location = new System.Drawing.Point(200, 232);
			this.labelRepeatCount.Name = "labelRepeatCount";
			this.labelRepeatCount.Size = new System.Drawing.Size(32, 23);
			this.labelRepeatCount.TabIndex = 56;
			this.labelRepeatCount.Text = "32回";
			this.labelRepeatCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// trackBarRepeatCount
			// 
			this.trackBarRepeatCount.AutoSize = false;
			this.trackBarRepeatCount.Location = new System.Drawing.Point(48, 224);
			this.trackBarRepeatCount.Maximum = 32;
			this.trackBarRepeatCount.Minimum = 1;
			this.trackBarRepeatCount.Name = "trackBarRepeatCount";
			this.trackBarRepeatCount.Size = new System.Drawing.Size(152, 32);
			this.trackBarRepeatCount.TabIndex = 4;
			this.trackBarRepeatCount.TickFrequency = 4;
			this.trackBarRepeatCount.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackBarRepeatCount.Value = 32;
			this.trackBarRepeatCount.ValueChanged += new System.EventHandler(this.trackBarRepeatCount_ValueChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 232);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(32, 23);
			this.label1.TabIndex = 55;
			this.label1.Text = "繰返";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tabControlFloorImage
			// 
			this.tabControlFloorImage.AllowDrop = true;
			this.tabControlFloorImage.Appearance = System.Windows.Forms.TabAppearance.Buttons;
			this.tabControlFloorImage.Controls.Add(this.tabPageDesktop);
			this.tabControlFloorImage.Controls.Add(this.tabPageFile);
			this.tabControlFloorImage.Controls.Add(this.tabPageFolder);
			this.tabControlFloorImage.Location = new System.Drawing.Point(8, 16);
			this.tabControlFloorImage.Name = "tabControlFloorImage";
			this.tabControlFloorImage.SelectedIndex = 0;
			this.tabControlFloorImage.Size = new System.Drawing.Size(224, 176);
			this.tabControlFloorImage.TabIndex = 2;
			this.tabControlFloorImage.SelectedIndexChanged += new System.EventHandler(this.tabControlFloorImage_SelectedIndexChanged);
			this.tabControlFloorImage.DragDrop += new System.Windows.Forms.DragEventHandler(this.tabControlFloorImage_DragDrop);
			this.tabControlFloorImage.DragOver += new System.Windows.Forms.DragEventHandler(this.Control_DragOver);
			// 
			// tabPageDesktop
			// 
			this.tabPageDesktop.Controls.Add(this.pictureBoxDesktop);
			this.tabPageDesktop.Location = new System.Drawing.Point(4, 24);
			this.tabPageDesktop.Name = "tabPageDesktop";
			this.tabPageDesktop.Size = new System.Drawing.Size(216, 148);
			this.tabPageDesktop.TabIndex = 1;
			this.tabPageDesktop.Text = "デスクトップ";
			// 
			// pictureBoxDesktop
			// 
			this.pictureBoxDesktop.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxDesktop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxDesktop.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxDesktop.Name = "pictureBoxDesktop";
			this.pictureBoxDesktop.Size = new System.Drawing.Size(216, 148);
			this.pictureBoxDesktop.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxDesktop.TabIndex = 53;
			this.pictureBoxDesktop.TabStop = false;
			// 
			// tabPageFile
			// 
			this.tabPageFile.Controls.Add(this.labelFloorImage);
			this.tabPageFile.Controls.Add(this.pictureBoxFloorImage);
			this.tabPageFile.Location = new System.Drawing.Point(4, 24);
			this.tabPageFile.Name = "tabPageFile";
			this.tabPageFile.Size = new System.Drawing.Size(216, 148);
			this.tabPageFile.TabIndex = 0;
			this.tabPageFile.Text = "画像ファイル";
			// 
			// labelFloorImage
			// 
			this.labelFloorImage.Location = new System.Drawing.Point(16, 64);
			this.labelFloorImage.Name = "labelFloorImage";
			this.labelFloorImage.Size = new System.Drawing.Size(184, 23);
			this.labelFloorImage.TabIndex = 30;
			this.labelFloorImage.Text = "ファイルをドロップするかダブルクリックしてファイルを選択できます。";
			this.labelFloorImage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelFloorImage.DoubleClick += new System.EventHandler(this.pictureBoxFloorImage_DoubleClick);
			// 
			// pictureBoxFloorImage
			// 
			this.pictureBoxFloorImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxFloorImage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxFloorImage.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxFloorImage.Name = "pictureBoxFloorImage";
			this.pictureBoxFloorImage.Size = new System.Drawing.Size(216, 148);
			this.pictureBoxFloorImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxFloorImage.TabIndex = 52;
			this.pictureBoxFloorImage.TabStop = false;
			this.pictureBoxFloorImage.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxFloorImage_Paint);
			this.pictureBoxFloorImage.DoubleClick += new System.EventHandler(this.pictureBoxFloorImage_DoubleClick);
			// 
			// tabPageFolder
			// 
			this.tabPageFolder.Controls.Add(this.comboBoxUpdateInterval);
			this.tabPageFolder.Controls.Add(this.labelFloorFolder);
			this.tabPageFolder.Controls.Add(this.label12);
			this.tabPageFolder.Controls.Add(this.pictureBoxFloorFolder);
			this.tabPageFolder.Controls.Add(this.checkBoxShuffle);
			this.tabPageFolder.Location = new System.Drawing.Point(4, 24);
			this.tabPageFolder.Name = "tabPageFolder";
			this.tabPageFolder.Size = new System.Drawing.Size(216, 148);
			this.tabPageFolder.TabIndex = 2;
			this.tabPageFolder.Text = "フォルダ画像";
			// 
			// comboBoxUpdateInterval
			// 
			this.comboBoxUpdateInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUpdateInterval.FormattingEnabled = true;
			this.comboBoxUpdateInterval.Location = new System.Drawing.Point(64, 128);
			this.comboBoxUpdateInterval.MaxDropDownItems = 16;
			this.comboBoxUpdateInterval.Name = "comboBoxUpdateInterval";
			this.comboBoxUpdateInterval.Size = new System.Drawing.Size(72, 20);
			this.comboBoxUpdateInterval.TabIndex = 0;
			// 
			// labelFloorFolder
			// 
			this.labelFloorFolder.Location = new System.Drawing.Point(16, 48);
			this.labelFloorFolder.Name = "labelFloorFolder";
			this.labelFloorFolder.Size = new System.Drawing.Size(184, 23);
			this.labelFloorFolder.TabIndex = 53;
			this.labelFloorFolder.Text = "フォルダをドロップするかダブルクリック";
			this.labelFloorFolder.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelFloorFolder.DoubleClick += new System.EventHandler(this.pictureBoxFloorFolder_DoubleClick);
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(0, 128);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(56, 23);
			this.label12.TabIndex = 54;
			this.label12.Text = "更新間隔";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pictureBoxFloorFolder
			// 
			this.pictureBoxFloorFolder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxFloorFolder.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxFloorFolder.Name = "pictureBoxFloorFolder";
			this.pictureBoxFloorFolder.Size = new System.Drawing.Size(216, 120);
			this.pictureBoxFloorFolder.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBoxFloorFolder.TabIndex = 54;
			this.pictureBoxFloorFolder.TabStop = false;
			this.pictureBoxFloorFolder.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxFloorFolder_Paint);
			this.pictureBoxFloorFolder.DoubleClick += new System.EventHandler(this.pictureBoxFloorFolder_DoubleClick);
			// 
			// checkBoxShuffle
			// 
			this.checkBoxShuffle.Checked = true;
			this.checkBoxShuffle.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxShuffle.Location = new System.Drawing.Point(152, 126);
			this.checkBoxShuffle.Name = "checkBoxShuffle";
			this.checkBoxShuffle.Size = new System.Drawing.Size(68, 24);
			this.checkBoxShuffle.TabIndex = 1;
			this.checkBoxShuffle.Text = "シャッフル";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(2, 264);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(46, 23);
			this.label9.TabIndex = 58;
			this.label9.Text = "反射率";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.labelBgBright);
			this.groupBox2.Controls.Add(this.tabControlBgImage);
			this.groupBox2.Controls.Add(this.trackBarBgBright);
			this.groupBox2.Location = new System.Drawing.Point(504, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(232, 232);
			this.groupBox2.TabIndex = 8;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "背景画像";
			// 
			// tabControlBgImage
			// 
			this.tabControlBgImage.Appearance = System.Windows.Forms.TabAppearance.Buttons;
			this.tabControlBgImage.Controls.Add(this.tabPageCubeMap);
			this.tabControlBgImage.Controls.Add(this.tabPageSixImage);
			this.tabControlBgImage.Location = new System.Drawing.Point(16, 16);
			this.tabControlBgImage.Name = "tabControlBgImage";
			this.tabControlBgImage.SelectedIndex = 0;
			this.tabControlBgImage.Size = new System.Drawing.Size(202, 174);
			this.tabControlBgImage.TabIndex = 1;
			this.tabControlBgImage.SelectedIndexChanged += new System.EventHandler(this.tabControlBgImage_SelectedIndexChanged);
			// 
			// tabPageCubeMap
			// 
			this.tabPageCubeMap.Controls.Add(this.panelCubeMap);
			this.tabPageCubeMap.Location = new System.Drawing.Point(4, 24);
			this.tabPageCubeMap.Name = "tabPageCubeMap";
			this.tabPageCubeMap.Size = new System.Drawing.Size(194, 146);
			this.tabPageCubeMap.TabIndex = 0;
			this.tabPageCubeMap.Text = "ｷｭｰﾌﾞﾏｯﾌﾟ";
			// 
			// panelCubeMap
			// 
			this.panelCubeMap.AllowDrop = true;
			this.panelCubeMap.Controls.Add(this.labelCubeMap);
			this.panelCubeMap.Controls.Add(this.pictureBoxCubeMap);
			this.panelCubeMap.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelCubeMap.Location = new System.Drawing.Point(0, 0);
			this.panelCubeMap.Name = "panelCubeMap";
			this.panelCubeMap.Size = new System.Drawing.Size(194, 146);
			this.panelCubeMap.TabIndex = 0;
			this.panelCubeMap.DragDrop += new System.Windows.Forms.DragEventHandler(this.panelCubeMap_DragDrop);
			this.panelCubeMap.DragOver += new System.Windows.Forms.DragEventHandler(this.Control_DragOver);
			this.panelCubeMap.DoubleClick += new System.EventHandler(this.pictureBoxCubeMap_DoubleClick);
			// 
			// labelCubeMap
			// 
			this.labelCubeMap.Location = new System.Drawing.Point(8, 64);
			this.labelCubeMap.Name = "labelCubeMap";
			this.labelCubeMap.Size = new System.Drawing.Size(176, 23);
			this.labelCubeMap.TabIndex = 0;
			this.labelCubeMap.Text = "ファイルをドロップするかダブルクリックしてファイルを選択できます。";
			this.labelCubeMap.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelCubeMap.DoubleClick += new System.EventHandler(this.pictureBoxCubeMap_DoubleClick);
			// 
			// pictureBoxCubeMap
			// 
			this.pictureBoxCubeMap.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxCubeMap.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxCubeMap.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxCubeMap.Name = "pictureBoxCubeMap";
			this.pictureBoxCubeMap.Size = new System.Drawing.Size(194, 146);
			this.pictureBoxCubeMap.TabIndex = 28;
			this.pictureBoxCubeMap.TabStop = false;
			this.pictureBoxCubeMap.DoubleClick += new System.EventHandler(this.pictureBoxCubeMap_DoubleClick);
			// 
			// tabPageSixImage
			// 
			this.tabPageSixImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabPageSixImage.Controls.Add(this.panelNegY);
			this.tabPageSixImage.Controls.Add(this.panelNegZ);
			this.tabPageSixImage.Controls.Add(this.panelPosX);
			this.tabPageSixImage.Controls.Add(this.panelPosZ);
			this.tabPageSixImage.Controls.Add(this.panelNegX);
			this.tabPageSixImage.Controls.Add(this.panelPosY);
			this.tabPageSixImage.Location = new System.Drawing.Point(4, 24);
			this.tabPageSixImage.Name = "tabPageSixImage";
			this.tabPageSixImage.Size = new System.Drawing.Size(194, 146);
			this.tabPageSixImage.TabIndex = 1;
			this.tabPageSixImage.Text = "６面個別指定";
			// 
			// panelNegY
			// 
			this.panelNegY.AllowDrop = true;
			this.panelNegY.Controls.Add(this.labelNegY);
			this.panelNegY.Controls.Add(this.pictureBoxNegY);
			this.panelNegY.Location = new System.Drawing.Point(48, 96);
			this.panelNegY.Name = "panelNegY";
			this.panelNegY.Size = new System.Drawing.Size(48, 48);
			this.panelNegY.TabIndex = 11;
			this.panelNegY.Tag = "3";
			this.panelNegY.DragDrop += new System.Windows.Forms.DragEventHandler(this.SixImage_DragDrop);
			this.panelNegY.DragOver += new System.Windows.Forms.DragEventHandler(this.SixImage_DragOver);
			// 
			// labelNegY
			// 
			this.labelNegY.Location = new System.Drawing.Point(8, 16);
			this.labelNegY.Name = "labelNegY";
			this.labelNegY.Size = new System.Drawing.Size(32, 23);
			this.labelNegY.TabIndex = 56;
			this.labelNegY.Text = "下面";
			this.labelNegY.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBoxNegY
			// 
			this.pictureBoxNegY.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxNegY.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxNegY.Name = "pictureBoxNegY";
			this.pictureBoxNegY.Size = new System.Drawing.Size(48, 48);
			this.pictureBoxNegY.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxNegY.TabIndex = 3;
			this.pictureBoxNegY.TabStop = false;
			this.pictureBoxNegY.Tag = "3";
			this.pictureBoxNegY.DoubleClick += new System.EventHandler(this.SixImage_DoubleClick);
			this.pictureBoxNegY.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseDown);
			this.pictureBoxNegY.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseMove);
			// 
			// panelNegZ
			// 
			this.panelNegZ.AllowDrop = true;
			this.panelNegZ.Controls.Add(this.labelNegZ);
			this.panelNegZ.Controls.Add(this.pictureBoxNegZ);
			this.panelNegZ.Location = new System.Drawing.Point(144, 48);
			this.panelNegZ.Name = "panelNegZ";
			this.panelNegZ.Size = new System.Drawing.Size(48, 48);
			this.panelNegZ.TabIndex = 10;
			this.panelNegZ.Tag = "5";
			this.panelNegZ.DragDrop += new System.Windows.Forms.DragEventHandler(this.SixImage_DragDrop);
			this.panelNegZ.DragOver += new System.Windows.Forms.DragEventHandler(this.SixImage_DragOver);
			// 
			// labelNegZ
			// 
			this.labelNegZ.Location = new System.Drawing.Point(8, 16);
			this.labelNegZ.Name = "labelNegZ";
			this.labelNegZ.Size = new System.Drawing.Size(32, 23);
			this.labelNegZ.TabIndex = 58;
			this.labelNegZ.Text = "背面";
			this.labelNegZ.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBoxNegZ
			// 
			this.pictureBoxNegZ.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxNegZ.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxNegZ.Name = "pictureBoxNegZ";
			this.pictureBoxNegZ.Size = new System.Drawing.Size(48, 48);
			this.pictureBoxNegZ.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxNegZ.TabIndex = 5;
			this.pictureBoxNegZ.TabStop = false;
			this.pictureBoxNegZ.Tag = "5";
			this.pictureBoxNegZ.DoubleClick += new System.EventHandler(this.SixImage_DoubleClick);
			this.pictureBoxNegZ.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseDown);
			this.pictureBoxNegZ.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseMove);
			// 
			// panelPosX
			// 
			this.panelPosX.AllowDrop = true;
			this.panelPosX.Controls.Add(this.labelPosX);
			this.panelPosX.Controls.Add(this.pictureBoxPosX);
			this.panelPosX.Location = new System.Drawing.Point(96, 48);
			this.panelPosX.Name = "panelPosX";
			this.panelPosX.Size = new System.Drawing.Size(48, 48);
			this.panelPosX.TabIndex = 9;
			this.panelPosX.Tag = "0";
			this.panelPosX.DragDrop += new System.Windows.Forms.DragEventHandler(this.SixImage_DragDrop);
			this.panelPosX.DragOver += new System.Windows.Forms.DragEventHandler(this.SixImage_DragOver);
			// 
			// labelPosX
			// 
			this.labelPosX.Location = new System.Drawing.Point(8, 16);
			this.labelPosX.Name = "labelPosX";
			this.labelPosX.Size = new System.Drawing.Size(32, 23);
			this.labelPosX.TabIndex = 53;
			this.labelPosX.Text = "右面";
			this.labelPosX.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBoxPosX
			// 
			this.pictureBoxPosX.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxPosX.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxPosX.Name = "pictureBoxPosX";
			this.pictureBoxPosX.Size = new System.Drawing.Size(48, 48);
			this.pictureBoxPosX.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxPosX.TabIndex = 1;
			this.pictureBoxPosX.TabStop = false;
			this.pictureBoxPosX.Tag = "0";
			this.pictureBoxPosX.DoubleClick += new System.EventHandler(this.SixImage_DoubleClick);
			this.pictureBoxPosX.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseDown);
			this.pictureBoxPosX.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseMove);
			// 
			// panelPosZ
			// 
			this.panelPosZ.AllowDrop = true;
			this.panelPosZ.Controls.Add(this.labelPosZ);
			this.panelPosZ.Controls.Add(this.pictureBoxPosZ);
			this.panelPosZ.Location = new System.Drawing.Point(48, 48);
			this.panelPosZ.Name = "panelPosZ";
			this.panelPosZ.Size = new System.Drawing.Size(48, 48);
			this.panelPosZ.TabIndex = 8;
			this.panelPosZ.Tag = "4";
			this.panelPosZ.DragDrop += new System.Windows.Forms.DragEventHandler(this.SixImage_DragDrop);
			this.panelPosZ.DragOver += new System.Windows.Forms.DragEventHandler(this.SixImage_DragOver);
			// 
			// labelPosZ
			// 
			this.labelPosZ.Location = new System.Drawing.Point(8, 16);
			this.labelPosZ.Name = "labelPosZ";
			this.labelPosZ.Size = new System.Drawing.Size(32, 23);
			this.labelPosZ.TabIndex = 57;
			this.labelPosZ.Text = "正面";
			this.labelPosZ.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBoxPosZ
			// 
			this.pictureBoxPosZ.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxPosZ.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxPosZ.Name = "pictureBoxPosZ";
			this.pictureBoxPosZ.Size = new System.Drawing.Size(48, 48);
			this.pictureBoxPosZ.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxPosZ.TabIndex = 4;
			this.pictureBoxPosZ.TabStop = false;
			this.pictureBoxPosZ.Tag = "4";
			this.pictureBoxPosZ.DoubleClick += new System.EventHandler(this.SixImage_DoubleClick);
			this.pictureBoxPosZ.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseDown);
			this.pictureBoxPosZ.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseMove);
			// 
			// panelNegX
			// 
			this.panelNegX.AllowDrop = true;
			this.panelNegX.Controls.Add(this.labelNegX);
			this.panelNegX.Controls.Add(this.pictureBoxNegX);
			this.panelNegX.Location = new System.Drawing.Point(0, 48);
			this.panelNegX.Name = "panelNegX";
			this.panelNegX.Size = new System.Drawing.Size(48, 48);
			this.panelNegX.TabIndex = 7;
			this.panelNegX.Tag = "1";
			this.panelNegX.DragDrop += new System.Windows.Forms.DragEventHandler(this.SixImage_DragDrop);
			this.panelNegX.DragOver += new System.Windows.Forms.DragEventHandler(this.SixImage_DragOver);
			// 
			// labelNegX
			// 
			this.labelNegX.Location = new System.Drawing.Point(8, 16);
			this.labelNegX.Name = "labelNegX";
			this.labelNegX.Size = new System.Drawing.Size(32, 23);
			this.labelNegX.TabIndex = 54;
			this.labelNegX.Text = "左面";
			this.labelNegX.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBoxNegX
			// 
			this.pictureBoxNegX.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxNegX.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxNegX.Name = "pictureBoxNegX";
			this.pictureBoxNegX.Size = new System.Drawing.Size(48, 48);
			this.pictureBoxNegX.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxNegX.TabIndex = 0;
			this.pictureBoxNegX.TabStop = false;
			this.pictureBoxNegX.Tag = "1";
			this.pictureBoxNegX.DoubleClick += new System.EventHandler(this.SixImage_DoubleClick);
			this.pictureBoxNegX.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseDown);
			this.pictureBoxNegX.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseMove);
			// 
			// panelPosY
			// 
			this.panelPosY.AllowDrop = true;
			this.panelPosY.Controls.Add(this.labelPosY);
			this.panelPosY.Controls.Add(this.pictureBoxPosY);
			this.panelPosY.Location = new System.Drawing.Point(48, 0);
			this.panelPosY.Name = "panelPosY";
			this.panelPosY.Size = new System.Drawing.Size(48, 48);
			this.panelPosY.TabIndex = 6;
			this.panelPosY.Tag = "2";
			this.panelPosY.DragDrop += new System.Windows.Forms.DragEventHandler(this.SixImage_DragDrop);
			this.panelPosY.DragOver += new System.Windows.Forms.DragEventHandler(this.SixImage_DragOver);
			// 
			// labelPosY
			// 
			this.labelPosY.Location = new System.Drawing.Point(8, 16);
			this.labelPosY.Name = "labelPosY";
			this.labelPosY.Size = new System.Drawing.Size(32, 23);
			this.labelPosY.TabIndex = 55;
			this.labelPosY.Text = "上面";
			this.labelPosY.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pictureBoxPosY
			// 
			this.pictureBoxPosY.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBoxPosY.Location = new System.Drawing.Point(0, 0);
			this.pictureBoxPosY.Name = "pictureBoxPosY";
			this.pictureBoxPosY.Size = new System.Drawing.Size(48, 48);
			this.pictureBoxPosY.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxPosY.TabIndex = 2;
			this.pictureBoxPosY.TabStop = false;
			this.pictureBoxPosY.Tag = "2";
			this.pictureBoxPosY.DoubleClick += new System.EventHandler(this.SixImage_DoubleClick);
			this.pictureBoxPosY.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseDown);
			this.pictureBoxPosY.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SixImage_MouseMove);
			// 
			// textBoxCubeFile
			// 
			this.textBoxCubeFile.Location = new System.Drawing.Point(768, 32);
			this.textBoxCubeFile.Name = "textBoxCubeFile";
			this.textBoxCubeFile.Size = new System.Drawing.Size(256, 19);
			this.textBoxCubeFile.TabIndex = 63;
			this.textBoxCubeFile.Text = "*";
			this.textBoxCubeFile.TextChanged += new System.EventHandler(this.textBoxCubeFile_TextChanged);
			// 
			// textBoxPosX
			// 
			this.textBoxPosX.Location = new System.Drawing.Point(768, 64);
			this.textBoxPosX.Name = "textBoxPosX";
			this.textBoxPosX.Size = new System.Drawing.Size(16, 19);
			this.textBoxPosX.TabIndex = 64;
			this.textBoxPosX.Tag = "0";
			this.textBoxPosX.Text = "*";
			this.textBoxPosX.Visible = false;
			this.textBoxPosX.TextChanged += new System.EventHandler(this.textBoxSixImage_TextChanged);
			// 
			// textBoxNegX
			// 
			this.textBoxNegX.Location = new System.Drawing.Point(784, 64);
			this.textBoxNegX.Name = "textBoxNegX";
			this.textBoxNegX.Size = new System.Drawing.Size(16, 19);
			this.textBoxNegX.TabIndex = 65;
			this.textBoxNegX.Tag = "1";
			this.textBoxNegX.Text = "*";
			this.textBoxNegX.Visible = false;
			this.textBoxNegX.TextChanged += new System.EventHandler(this.textBoxSixImage_TextChanged);
			// 
			// textBoxNegY
			// 
			this.textBoxNegY.Location = new System.Drawing.Point(816, 64);
			this.textBoxNegY.Name = "textBoxNegY";
			this.textBoxNegY.Size = new System.Drawing.Size(16, 19);
			this.textBoxNegY.TabIndex = 67;
			this.textBoxNegY.Tag = "3";
			this.textBoxNegY.Text = "*";
			this.textBoxNegY.Visible = false;
			this.textBoxNegY.TextChanged += new System.EventHandler(this.textBoxSixImage_TextChanged);
			// 
			// textBoxPosY
			// 
			this.textBoxPosY.Location = new System.Drawing.Point(800, 64);
			this.textBoxPosY.Name = "textBoxPosY";
			this.textBoxPosY.Size = new System.Drawing.Size(16, 19);
			this.textBoxPosY.TabIndex = 66;
			this.textBoxPosY.Tag = "2";
			this.textBoxPosY.Text = "*";
			this.textBoxPosY.Visible = false;
			this.textBoxPosY.TextChanged += new System.EventHandler(this.textBoxSixImage_TextChanged);
			// 
			// textBoxNegZ
			// 
			this.textBoxNegZ.Location = new System.Drawing.Point(848, 64);
			this.textBoxNegZ.Name = "textBoxNegZ";
			this.textBoxNegZ.Size = new System.Drawing.Size(16, 19);
			this.textBoxNegZ.TabIndex = 69;
			this.textBoxNegZ.Tag = "5";
			this.textBoxNegZ.Text = "*";
			this.textBoxNegZ.Visible = false;
			this.textBoxNegZ.TextChanged += new System.EventHandler(this.textBoxSixImage_TextChanged);
			// 
			// textBoxPosZ
			// 
			this.textBoxPosZ.Location = new System.Drawing.Point(832, 64);
			this.textBoxPosZ.Name = "textBoxPosZ";
			this.textBoxPosZ.Size = new System.Drawing.Size(16, 19);
			this.textBoxPosZ.TabIndex = 68;
			this.textBoxPosZ.Tag = "4";
			this.textBoxPosZ.Text = "*";
			this.textBoxPosZ.Visible = false;
			this.textBoxPosZ.TextChanged += new System.EventHandler(this.textBoxSixImage_TextChanged);
			// 
			// buttonBrass
			// 
			this.buttonBrass.Location = new System.Drawing.Point(48, 40);
			this.buttonBrass.Name = "buttonBrass";
			this.buttonBrass.Size = new System.Drawing.Size(40, 23);
			this.buttonBrass.TabIndex = 4;
			this.buttonBrass.Tag = "4";
			this.buttonBrass.Text = "真鍮";
			this.buttonBrass.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonBrass.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonBrass.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(592, 456);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(152, 24);
			this.label4.TabIndex = 70;
			this.label4.Text = "(C) 2011 PRIDATRO BELRERO";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(40, 23);
			this.label5.TabIndex = 71;
			this.label5.Text = "個数";
			this.label5.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// numericUpDownGem1Count
			// 
			this.numericUpDownGem1Count.Location = new System.Drawing.Point(8, 24);
			this.numericUpDownGem1Count.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
			this.numericUpDownGem1Count.Name = "numericUpDownGem1Count";
			this.numericUpDownGem1Count.Size = new System.Drawing.Size(48, 19);
			this.numericUpDownGem1Count.TabIndex = 2;
			this.numericUpDownGem1Count.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownGem1Count.ValueChanged += new System.EventHandler(this.numericUpDownGemsCount_ValueChanged);
			// 
			// numericUpDownGem2Count
			// 
			this.numericUpDownGem2Count.Location = new System.Drawing.Point(56, 24);
			this.numericUpDownGem2Count.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
			this.numericUpDownGem2Count.Name = "numericUpDownGem2Count";
			this.numericUpDownGem2Count.Size = new System.Drawing.Size(48, 19);
			this.numericUpDownGem2Count.TabIndex = 3;
			this.numericUpDownGem2Count.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownGem2Count.ValueChanged += new System.EventHandler(this.numericUpDownGemsCount_ValueChanged);
			// 
			// numericUpDownGem3Count
			// 
			this.numericUpDownGem3Count.Location = new System.Drawing.Point(104, 24);
			this.numericUpDownGem3Count.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
			this.numericUpDownGem3Count.Name = "numericUpDownGem3Count";
			this.numericUpDownGem3Count.Size = new System.Drawing.Size(48, 19);
			this.numericUpDownGem3Count.TabIndex = 4;
			this.numericUpDownGem3Count.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownGem3Count.ValueChanged += new System.EventHandler(this.numericUpDownGemsCount_ValueChanged);
			// 
			// numericUpDownGem4Count
			// 
			this.numericUpDownGem4Count.Location = new System.Drawing.Point(152, 24);
			this.numericUpDownGem4Count.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
			this.numericUpDownGem4Count.Name = "numericUpDownGem4Count";
			this.numericUpDownGem4Count.Size = new System.Drawing.Size(48, 19);
			this.numericUpDownGem4Count.TabIndex = 5;
			this.numericUpDownGem4Count.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownGem4Count.ValueChanged += new System.EventHandler(this.numericUpDownGemsCount_ValueChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(200, 0);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(40, 23);
			this.label6.TabIndex = 76;
			this.label6.Text = "総数";
			this.label6.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// textBoxTotalCount
			// 
			this.textBoxTotalCount.Location = new System.Drawing.Point(200, 24);
			this.textBoxTotalCount.Name = "textBoxTotalCount";
			this.textBoxTotalCount.ReadOnly = true;
			this.textBoxTotalCount.Size = new System.Drawing.Size(48, 19);
			this.textBoxTotalCount.TabIndex = 77;
			this.textBoxTotalCount.TabStop = false;
			this.textBoxTotalCount.Text = "4";
			// 
			// checkBoxDispFps
			// 
			this.checkBoxDispFps.AutoSize = true;
			this.checkBoxDispFps.Location = new System.Drawing.Point(664, 336);
			this.checkBoxDispFps.Name = "checkBoxDispFps";
			this.checkBoxDispFps.Size = new System.Drawing.Size(69, 16);
			this.checkBoxDispFps.TabIndex = 16;
			this.checkBoxDispFps.Text = "FPS表示";
			// 
			// folderBrowserDialog1
			// 
			this.folderBrowserDialog1.ShowNewFolderButton = false;
			// 
			// textBoxFloorFolder
			// 
			this.textBoxFloorFolder.Location = new System.Drawing.Point(768, 48);
			this.textBoxFloorFolder.Name = "textBoxFloorFolder";
			this.textBoxFloorFolder.Size = new System.Drawing.Size(256, 19);
			this.textBoxFloorFolder.TabIndex = 79;
			this.textBoxFloorFolder.Text = "*";
			this.textBoxFloorFolder.TextChanged += new System.EventHandler(this.textBoxFloorFolder_TextChanged);
			// 
			// buttonDumpBallInfo
			// 
			this.buttonDumpBallInfo.Location = new System.Drawing.Point(72, 304);
			this.buttonDumpBallInfo.Name = "buttonDumpBallInfo";
			this.buttonDumpBallInfo.Size = new System.Drawing.Size(75, 23);
			this.buttonDumpBallInfo.TabIndex = 81;
			this.buttonDumpBallInfo.TabStop = false;
			this.buttonDumpBallInfo.Text = "DumpGem";
			this.buttonDumpBallInfo.UseVisualStyleBackColor = true;
			this.buttonDumpBallInfo.Visible = false;
			this.buttonDumpBallInfo.Click += new System.EventHandler(this.buttonDumpBallInfo_Click);
			// 
			// buttonRed
			// 
			this.buttonRed.Location = new System.Drawing.Point(8, 16);
			this.buttonRed.Name = "buttonRed";
			this.buttonRed.Size = new System.Drawing.Size(40, 23);
			this.buttonRed.TabIndex = 0;
			this.buttonRed.Tag = "9";
			this.buttonRed.Text = "赤";
			this.buttonRed.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonRed.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonRed.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonYellow
			// 
			this.buttonYellow.Location = new System.Drawing.Point(48, 16);
			this.buttonYellow.Name = "buttonYellow";
			this.buttonYellow.Size = new System.Drawing.Size(40, 23);
			this.buttonYellow.TabIndex = 1;
			this.buttonYellow.Tag = "10";
			this.buttonYellow.Text = "黄";
			this.buttonYellow.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonYellow.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonYellow.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonGreen
			// 
			this.buttonGreen.Location = new System.Drawing.Point(8, 40);
			this.buttonGreen.Name = "buttonGreen";
			this.buttonGreen.Size = new System.Drawing.Size(40, 23);
			this.buttonGreen.TabIndex = 3;
			this.buttonGreen.Tag = "11";
			this.buttonGreen.Text = "緑";
			this.buttonGreen.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonGreen.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonGreen.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonCyan
			// 
			this.buttonCyan.Location = new System.Drawing.Point(48, 40);
			this.buttonCyan.Name = "buttonCyan";
			this.buttonCyan.Size = new System.Drawing.Size(40, 23);
			this.buttonCyan.TabIndex = 4;
			this.buttonCyan.Tag = "12";
			this.buttonCyan.Text = "水";
			this.buttonCyan.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonCyan.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonCyan.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.buttonCyan);
			this.groupBox3.Controls.Add(this.buttonBlue);
			this.groupBox3.Controls.Add(this.buttonBlack);
			this.groupBox3.Controls.Add(this.buttonPink);
			this.groupBox3.Controls.Add(this.buttonPurple);
			this.groupBox3.Controls.Add(this.buttonOrange);
			this.groupBox3.Controls.Add(this.buttonRed);
			this.groupBox3.Controls.Add(this.buttonYellow);
			this.groupBox3.Controls.Add(this.buttonGreen);
			this.groupBox3.Location = new System.Drawing.Point(8, 464);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(136, 96);
			this.groupBox3.TabIndex = 13;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "カラー";
			// 
			// buttonBlue
			// 
			this.buttonBlue.Location = new System.Drawing.Point(88, 64);
			this.buttonBlue.Name = "buttonBlue";
			this.buttonBlue.Size = new System.Drawing.Size(40, 23);
			this.buttonBlue.TabIndex = 8;
			this.buttonBlue.Tag = "17";
			this.buttonBlue.Text = "青";
			this.buttonBlue.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonBlue.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonBlue.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonBlack
			// 
			this.buttonBlack.Location = new System.Drawing.Point(88, 40);
			this.buttonBlack.Name = "buttonBlack";
			this.buttonBlack.Size = new System.Drawing.Size(40, 23);
			this.buttonBlack.TabIndex = 5;
			this.buttonBlack.Tag = "16";
			this.buttonBlack.Text = "黒";
			this.buttonBlack.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonBlack.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonBlack.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonPink
			// 
			this.buttonPink.Location = new System.Drawing.Point(88, 16);
			this.buttonPink.Name = "buttonPink";
			this.buttonPink.Size = new System.Drawing.Size(40, 23);
			this.buttonPink.TabIndex = 2;
			this.buttonPink.Tag = "15";
			this.buttonPink.Text = "桃";
			this.buttonPink.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonPink.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonPink.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonPurple
			// 
			this.buttonPurple.Location = new System.Drawing.Point(48, 64);
			this.buttonPurple.Name = "buttonPurple";
			this.buttonPurple.Size = new System.Drawing.Size(40, 23);
			this.buttonPurple.TabIndex = 7;
			this.buttonPurple.Tag = "14";
			this.buttonPurple.Text = "紫";
			this.buttonPurple.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonPurple.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonPurple.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// buttonOrange
			// 
			this.buttonOrange.Location = new System.Drawing.Point(8, 64);
			this.buttonOrange.Name = "buttonOrange";
			this.buttonOrange.Size = new System.Drawing.Size(40, 23);
			this.buttonOrange.TabIndex = 6;
			this.buttonOrange.Tag = "13";
			this.buttonOrange.Text = "橙";
			this.buttonOrange.Click += new System.EventHandler(this.buttonPreset_Click);
			this.buttonOrange.MouseEnter += new System.EventHandler(this.buttonPreset_MouseEnter);
			this.buttonOrange.MouseLeave += new System.EventHandler(this.buttonPreset_MouseLeave);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.buttonGlass);
			this.groupBox4.Controls.Add(this.buttonCrystal);
			this.groupBox4.Controls.Add(this.buttonDiamond);
			this.groupBox4.Location = new System.Drawing.Point(8, 408);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(136, 48);
			this.groupBox4.TabIndex = 12;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "透過";
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.buttonGold);
			this.groupBox5.Controls.Add(this.buttonSilver);
			this.groupBox5.Controls.Add(this.buttonAlumi);
			this.groupBox5.Controls.Add(this.buttonIron);
			this.groupBox5.Controls.Add(this.buttonCopper);
			this.groupBox5.Controls.Add(this.buttonBrass);
			this.groupBox5.Location = new System.Drawing.Point(8, 328);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(136, 72);
			this.groupBox5.TabIndex = 11;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "金属";
			// 
			// checkBoxDesktopCamera
			// 
			this.checkBoxDesktopCamera.AutoSize = true;
			this.checkBoxDesktopCamera.Location = new System.Drawing.Point(8, 32);
			this.checkBoxDesktopCamera.Name = "checkBoxDesktopCamera";
			this.checkBoxDesktopCamera.Size = new System.Drawing.Size(100, 16);
			this.checkBoxDesktopCamera.TabIndex = 2;
			this.checkBoxDesktopCamera.Text = "デスクトップカメラ";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(512, 248);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(32, 23);
			this.label11.TabIndex = 42;
			this.label11.Text = "画角";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// trackBarHFov
			// 
			this.trackBarHFov.AutoSize = false;
			this.trackBarHFov.LargeChange = 500;
			this.trackBarHFov.Location = new System.Drawing.Point(544, 240);
			this.trackBarHFov.Maximum = 17500;
			this.trackBarHFov.Minimum = 500;
			this.trackBarHFov.Name = "trackBarHFov";
			this.trackBarHFov.Size = new System.Drawing.Size(152, 32);
			this.trackBarHFov.SmallChange = 100;
			this.trackBarHFov.TabIndex = 9;
			this.trackBarHFov.TickFrequency = 1000;
			this.trackBarHFov.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackBarHFov.Value = 5000;
			this.trackBarHFov.ValueChanged += new System.EventHandler(this.trackBarHFov_ValueChanged);
			// 
			// labelHFov
			// 
			this.labelHFov.Location = new System.Drawing.Point(688, 248);
			this.labelHFov.Name = "labelHFov";
			this.labelHFov.Size = new System.Drawing.Size(40, 23);
			this.labelHFov.TabIndex = 43;
			this.labelHFov.Text = "50度";
			this.labelHFov.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(512, 280);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(32, 23);
			this.label14.TabIndex = 42;
			this.label14.Text = "俯角";
			this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// trackBarPitch
			// 
			this.trackBarPitch.AutoSize = false;
			this.trackBarPitch.LargeChange = 500;
			this.trackBarPitch.Location = new System.Drawing.Point(544, 272);
			this.trackBarPitch.Maximum = 16000;
			this.trackBarPitch.Minimum = 2000;
			this.trackBarPitch.Name = "trackBarPitch";
			this.trackBarPitch.Size = new System.Drawing.Size(152, 32);
			this.trackBarPitch.SmallChange = 100;
			this.trackBarPitch.TabIndex = 10;
			this.trackBarPitch.TickFrequency = 1000;
			this.trackBarPitch.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackBarPitch.Value = 4500;
			this.trackBarPitch.Scroll += new System.EventHandler(this.trackBarPitch_Scroll);
			this.trackBarPitch.ValueChanged += new System.EventHandler(this.trackBarPitch_ValueChanged);
			// 
			// labelPitch
			// 
			this.labelPitch.Location = new System.Drawing.Point(688, 280);
			this.labelPitch.Name = "labelPitch";
			this.labelPitch.Size = new System.Drawing.Size(40, 23);
			this.labelPitch.TabIndex = 43;
			this.labelPitch.Text = "45度";
			this.labelPitch.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 304);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 23);
			this.label3.TabIndex = 89;
			this.label3.Text = "プリセット";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(592, 440);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(152, 16);
			this.label10.TabIndex = 90;
			this.label10.Text = " v2.3";
			this.label10.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this.radioButtonMultiMonitorEach);
			this.groupBox6.Controls.Add(this.radioButtonMultiMonitorUnited);
			this.groupBox6.Controls.Add(this.checkBoxDesktopCamera);
			this.groupBox6.Location = new System.Drawing.Point(600, 360);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(136, 56);
			this.groupBox6.TabIndex = 17;
			this.groupBox6.TabStop = false;
			this.groupBox6.Text = "マルチモニタ";
			// 
			// radioButtonMultiMonitorEach
			// 
			this.radioButtonMultiMonitorEach.AutoSize = true;
			this.radioButtonMultiMonitorEach.Checked = true;
			this.radioButtonMultiMonitorEach.Location = new System.Drawing.Point(8, 16);
			this.radioButtonMultiMonitorEach.Name = "radioButtonMultiMonitorEach";
			this.radioButtonMultiMonitorEach.Size = new System.Drawing.Size(47, 16);
			this.radioButtonMultiMonitorEach.TabIndex = 0;
			this.radioButtonMultiMonitorEach.TabStop = true;
			this.radioButtonMultiMonitorEach.Text = "個別";
			this.radioButtonMultiMonitorEach.UseVisualStyleBackColor = true;
			this.radioButtonMultiMonitorEach.CheckedChanged += new System.EventHandler(this.radioButtonMultiMonitorEach_CheckedChanged);
			// 
			// radioButtonMultiMonitorUnited
			// 
			this.radioButtonMultiMonitorUnited.AutoSize = true;
			this.radioButtonMultiMonitorUnited.Location = new System.Drawing.Point(80, 16);
			this.radioButtonMultiMonitorUnited.Name = "radioButtonMultiMonitorUnited";
			this.radioButtonMultiMonitorUnited.Size = new System.Drawing.Size(47, 16);
			this.radioButtonMultiMonitorUnited.TabIndex = 1;
			this.radioButtonMultiMonitorUnited.Text = "結合";
			this.radioButtonMultiMonitorUnited.UseVisualStyleBackColor = true;
			this.radioButtonMultiMonitorUnited.CheckedChanged += new System.EventHandler(this.radioButtonMultiMonitorUnited_CheckedChanged);
			// 
			// FormOptions
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(744, 568);
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.pictureBoxPreview);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.checkBoxBloomFilterEnable);
			this.Controls.Add(this.checkBoxDispFps);
			this.Controls.Add(this.checkBoxAntiAliasEnable);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.trackBarPitch);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.labelPitch);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.trackBarHFov);
			this.Controls.Add(this.labelHFov);
			this.Controls.Add(this.buttonDumpBallInfo);
			this.Controls.Add(this.textBoxFloorFolder);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.textBoxTotalCount);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.numericUpDownGem4Count);
			this.Controls.Add(this.numericUpDownGem3Count);
			this.Controls.Add(this.numericUpDownGem2Count);
			this.Controls.Add(this.numericUpDownGem1Count);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.textBoxNegZ);
			this.Controls.Add(this.textBoxPosZ);
			this.Controls.Add(this.textBoxNegY);
			this.Controls.Add(this.textBoxPosY);
			this.Controls.Add(this.textBoxNegX);
			this.Controls.Add(this.textBoxPosX);
			this.Controls.Add(this.textBoxCubeFile);
			this.Controls.Add(this.textBoxImageFile);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.tabControlGems);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.linkLabelHome);
			this.Controls.Add(this.label4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOptions";
			this.ShowInTaskbar = false;
			this.Text = "Lorvovel\'s Gems Sceeensaverの設定";
			this.Load += new System.EventHandler(this.FormOptions_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).EndInit();
			this.tabControlGems.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackBarFloorBright)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarBgBright)).EndInit();
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackBarFloorReflect)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarRepeatCount)).EndInit();
			this.tabControlFloorImage.ResumeLayout(false);
			this.tabPageDesktop.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxDesktop)).EndInit();
			this.tabPageFile.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFloorImage)).EndInit();
			this.tabPageFolder.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFloorFolder)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.tabControlBgImage.ResumeLayout(false);
			this.tabPageCubeMap.ResumeLayout(false);
			this.panelCubeMap.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxCubeMap)).EndInit();
			this.tabPageSixImage.ResumeLayout(false);
			this.panelNegY.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxNegY)).EndInit();
			this.panelNegZ.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxNegZ)).EndInit();
			this.panelPosX.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPosX)).EndInit();
			this.panelPosZ.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPosZ)).EndInit();
			this.panelNegX.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxNegX)).EndInit();
			this.panelPosY.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPosY)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownGem1Count)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownGem2Count)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownGem3Count)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownGem4Count)).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackBarHFov)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarPitch)).EndInit();
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Opens the link label's text with the shell, which hands a URL to the default browser.
		/// </summary>
		private void linkLabelHome_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			linkLabelHome.LinkVisited = true;
			System.Diagnostics.Process.Start(linkLabelHome.Text);
		}

		/// <summary>
		/// Builds a fresh Config from the current control values. It reads this.cfg for a few
		/// fields, so SetConfig must have run first or this throws NullReferenceException.
		/// </summary>
		private Config GetConfig() {
			Config cfg = new Config();
			cfg.floor_image = textBoxImageFile.Text;
			cfg.floor_folder = textBoxFloorFolder.Text;
			cfg.cube_image = textBoxCubeFile.Text;
			// Assumes Config allocates six_image with six slots in the face order used by
			// SixImageTextBoxList.
			for ( int i = 0; i < 6; ++ i) {
				cfg.six_image[i] = SixImageTextBoxList[i].Text;
			}
			cfg.repeat_count = trackBarRepeatCount.Value;
			// The selected combo index is cast straight to the enum, so the combo items must
			// follow the enum order.
			cfg.update_interval = (Config.UpdateInterval)comboBoxUpdateInterval.SelectedIndex;
			cfg.shuffle = checkBoxShuffle.Checked;
			cfg.antialias_enable = checkBoxAntiAliasEnable.Checked;
			cfg.bloom_filter_enable = checkBoxBloomFilterEnable.Checked;
			cfg.disp_fps = checkBoxDispFps.Checked;
			cfg.desktop_camera = checkBoxDesktopCamera.Checked;
			cfg.multi_display_one_view = radioButtonMultiMonitorUnited.Checked;
			cfg.bg_bright = trackBarBgBright.Value;
			cfg.floor_bright = trackBarFloorBright.Value;
			cfg.floor_reflect = trackBarFloorReflect.Value;
			// Tab order in tabControlFloorImage is desktop, file, folder, matching the order the
			// designer adds the pages.
			switch( tabControlFloorImage.SelectedIndex) {
			case 0: cfg.floorImageMode = FloorImageMode.UseDesktop; break;
			case 1: cfg.floorImageMode = FloorImageMode.ImageFile; break;
			case 2: cfg.floorImageMode = FloorImageMode.FolderImages; break;
			}
			// Tab 1 is the six-image page and tab 0 the single cube map file.
			cfg.use_six_image = tabControlBgImage.SelectedIndex == 1;
			cfg.ball_count[0] = (int)numericUpDownGem1Count.Value;
			cfg.ball_count[1] = (int)numericUpDownGem2Count.Value;
			cfg.ball_count[2] = (int)numericUpDownGem3Count.Value;
			cfg.ball_count[3] = (int)numericUpDownGem4Count.Value;
			for ( int gem = 0; gem < 4; ++ gem) {
				cfg.ball_info[gem] = GetBallInfo(gem);
			}
			// Converts hundredths of a degree to degrees: the default 5000 becomes 50.0 and the
			// pitch default 4500 becomes 45.0.
			cfg.h_fov = trackBarHFov.Value / 100f;
			cfg.pitch = trackBarPitch.Value / 100f;
			// These values have no control on this form and pass through unchanged from the loaded
			// Config.
			cfg.checkColor0 = this.cfg.checkColor0;
			cfg.checkColor1 = this.cfg.checkColor1;
			cfg.dispMouseInfo = this.cfg.dispMouseInfo;
			return cfg;
		}

		/// <summary>
		/// Turns gem editor i into a BallInfo: percent trackbars become 0..1 fractions and the
		/// refract index trackbar is in tenths, so 15 gives 1.5.
		/// </summary>
		private BallInfo GetBallInfo(int i) {
			GemControl ctl = GemControlList[i];
			return new BallInfo( 
				IColor.FromColor( ctl.pictureBoxMaterialColor.BackColor),
				ctl.trackBarDiffuse.Value*0.01f,
				IColor.FromColor( ctl.pictureBoxSpecular.BackColor),
				ctl.trackBarSpecularPower.Value,
				ctl.trackBarReflect.Value*0.01f,
				ctl.trackBarRefract.Value*0.01f,
				ctl.trackBarRefractIndex.Value*0.1f );
		}
		/// <summary>
		/// The inverse of GetBallInfo: values are rounded and clamped before they reach the
		/// trackbars, so a refract_index of 2.42 becomes 24 and 3.5 becomes 35, then 30.
		/// </summary>
		private void SetBallInfo(int i, BallInfo bi) {
			GemControl ctl = GemControlList[i];
			ctl.pictureBoxMaterialColor.BackColor = bi.color.GetColor();
			ctl.trackBarDiffuse.Value = clamp((int)Math.Round(bi.diffuse*100), 0, 100);
			ctl.pictureBoxSpecular.BackColor = bi.specular.GetColor();
			ctl.trackBarSpecularPower.Value = clamp((int)Math.Round(bi.specular_power), 1, 100);
			ctl.trackBarReflect.Value = clamp((int)Math.Round(bi.reflect*100.0f), 0, 100);
			ctl.trackBarRefract.Value = clamp((int)Math.Round(bi.refract*100.0f), 0, 100);
			ctl.trackBarRefractIndex.Value = clamp((int)Math.Round(bi.refract_index*10.0f), 10, 30);
		}

		/// <summary>
		/// Saves whatever the controls show now, including changes not yet confirmed elsewhere.
		/// </summary>
		public void WriteConfig() {
			GetConfig().write();
		}

		/// <summary>
		/// Copies cfg into the controls and returns false if any step throws; the controls already
		/// set by then keep their new values.
		/// </summary>
		public bool SetConfig(Config cfg) {
			try {
				// Stored first so that handlers fired by the assignments below, and later
				// GetConfig calls, see this config.
				this.cfg = cfg;
				// Setting these texts fires the TextChanged handlers, which load the thumbnails
				// right away.
				textBoxImageFile.Text = cfg.floor_image;
				textBoxFloorFolder.Text = cfg.floor_folder;
				textBoxCubeFile.Text = cfg.cube_image;
				for( int i = 0; i < 6; ++ i) {
					SixImageTextBoxList[i].Text = cfg.six_image[i];
				}
				// Repeat count is clamped to the trackbar range, 1..32 in the designer, instead of
				// failing.
				int value = cfg.repeat_count;
				if ( value < trackBarRepeatCount.Minimum) {
					value = trackBarRepeatCount.Minimum;
				}
				if ( value > trackBarRepeatCount.Maximum) {
					value = trackBarRepeatCount.Maximum;
				}
				trackBarRepeatCount.Value = value;
				// An index outside the combo items throws here, which ends the load and returns
				// false.
				comboBoxUpdateInterval.SelectedIndex = (int)cfg.update_interval;
				checkBoxShuffle.Checked = cfg.shuffle;
				checkBoxAntiAliasEnable.Checked = cfg.antialias_enable;
				checkBoxBloomFilterEnable.Checked = cfg.bloom_filter_enable;
				checkBoxDispFps.Checked = cfg.disp_fps;
				checkBoxDesktopCamera.Checked = cfg.desktop_camera;
				// Both radio buttons are set explicitly so the desktop camera checkbox is enabled
				// or disabled through their CheckedChanged handlers.
				radioButtonMultiMonitorEach.Checked = !cfg.multi_display_one_view;
				radioButtonMultiMonitorUnited.Checked = cfg.multi_display_one_view;
				// Brightness and reflect values are not clamped, so a value outside 0..100 throws
				// and makes SetConfig return false.
				trackBarBgBright.Value = cfg.bg_bright;
				trackBarFloorBright.Value = cfg.floor_bright;
				trackBarFloorReflect.Value = cfg.floor_reflect;
				switch(cfg.floorImageMode) {
				// Changing the selected tab fires tabControlFloorImage_SelectedIndexChanged, which
				// does nothing until a device exists.
				case FloorImageMode.UseDesktop:   tabControlFloorImage.SelectedTab = tabPageDesktop; break;
				case FloorImageMode.ImageFile:    tabControlFloorImage.SelectedTab = tabPageFile; break;
				case FloorImageMode.FolderImages: tabControlFloorImage.SelectedTab = tabPageFolder; break;
				}
				tabControlBgImage.SelectedIndex = cfg.use_six_image ? 1 : 0;
				// Counts are clamped to each NumericUpDown's own Minimum and Maximum (0..32 in the
				// designer).
				numericUpDownGem1Count.Value = clamp( cfg.ball_count[0], (int)numericUpDownGem1Count.Minimum, (int)numericUpDownGem1Count.Maximum);
				numericUpDownGem2Count.Value = clamp( cfg.ball_count[1], (int)numericUpDownGem2Count.Minimum, (int)numericUpDownGem2Count.Maximum);
				numericUpDownGem3Count.Value = clamp( cfg.ball_count[2], (int)numericUpDownGem3Count.Minimum, (int)numericUpDownGem3Count.Maximum);
				numericUpDownGem4Count.Value = clamp( cfg.ball_count[3], (int)numericUpDownGem4Count.Minimum, (int)numericUpDownGem4Count.Maximum);
				// Applies each gem's material with the same rounding and clamps as SetBallInfo.
				for( int i = 0; i < 4; ++ i) {
					BallInfo bi = cfg.ball_info[i];
					GemControl ctl = GemControlList[i];
					ctl.pictureBoxMaterialColor.BackColor = bi.color.GetColor();
					ctl.pictureBoxSpecular.BackColor = bi.specular.GetColor();
					ctl.trackBarSpecularPower.Value = clamp((int)Math.Round( bi.specular_power), 1, 100);
					ctl.trackBarDiffuse.Value = clamp((int) Math.Round( bi.diffuse*100), 0, 100);
					ctl.trackBarReflect.Value = clamp((int) Math.Round( bi.reflect*100 ),0 , 100);
					ctl.trackBarRefract.Value = clamp((int) Math.Round( bi.refract*100 ),0 , 100);
					ctl.trackBarRefractIndex.Value = clamp((int) Math.Round( bi.refract_index * 10.0f), 10 , 30);
				}
				// Degrees go back to hundredths and are truncated; a value outside the trackbar
				// range throws and returns false.
				trackBarHFov.Value = (int)(cfg.h_fov*100f);
				trackBarPitch.Value = (int)(cfg.pitch*100f);
				// The scene keeps the floor check colours as ARGB integers.
				scene.checkColor0 = cfg.checkColor0.GetColor().ToArgb();
				scene.checkColor1 = cfg.checkColor1.GetColor().ToArgb();
			} catch {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Pins v into [min, max]; with min greater than max the result is max.
		/// </summary>
		static int clamp(int v, int min, int max) {
			if ( v < min) {
				v = min;
			}
			if ( v > max) {
				v = max;
			}
			return v;
		}
		/// <summary>
		/// Creates the preview device on pictureBoxPreview and sets up the scene. Returns false if
		/// no device can be made, for example without Direct3D hardware.
		/// </summary>
		public bool InitializeGraphics() {
			try {
				// Windowed with a 16-bit depth buffer and discard swap, which is enough for a
				// preview.
				presentParams.PresentFlag = PresentFlag.None;
				presentParams.Windowed = true;
				presentParams.EnableAutoDepthStencil = true;
				presentParams.AutoDepthStencilFormat = Microsoft.DirectX.Direct3D.DepthFormat.D16;
				presentParams.SwapEffect = SwapEffect.Discard;
				Microsoft.DirectX.Direct3D.Device device = null;
				// create device
				Microsoft.DirectX.Direct3D.CreateFlags[] flags = new Microsoft.DirectX.Direct3D.CreateFlags[] {
					 CreateFlags.HardwareVertexProcessing,
					 CreateFlags.MixedVertexProcessing,
					 CreateFlags.SoftwareVertexProcessing
				};
				// Tries hardware, then mixed, then software vertex processing; the first device
				// that constructs wins, and if all three fail device stays null.
				for( int index = 0; index < flags.Length; ++ index) {
					try {
						device = new Microsoft.DirectX.Direct3D.Device(0, Microsoft.DirectX.Direct3D.DeviceType.Hardware, pictureBoxPreview, flags[index], new PresentParameters[]{ presentParams });
						break;
					} catch(Exception) {
					}
				}
				if ( device == null) {
					return false;
				}
				// Later resets (for example in Render after a lost device) rebuild the scene
				// through OnResetDevice.
				device.DeviceReset += new System.EventHandler(this.OnResetDevice);
				// The folder loader is given a list of devices; the preview has just this one.
				List<Device> loaderDevices = new List<Device>();
				loaderDevices.Add( device);
				scene.device = device;
				scene.clientSize = new Size(pictureBoxPreview.Width, pictureBoxPreview.Height);
				// Stores the base-2 exponent that covers each preview dimension, rounded up: for
				// 440×248, log2 440 ≈ 8.78 gives 9 and log2 248 ≈ 7.95 gives 8.
				scene.backBufferSizeFactor = new Size(
					(int)Math.Ceiling( Math.Log(pictureBoxPreview.Width, 2)),
					(int)Math.Ceiling( Math.Log(pictureBoxPreview.Height, 2)) );
				folderLoader = new FolderLoader(loaderDevices);
				// Folder thumbnails are made to fit the folder picture box.
				folderLoader.floorThumbSize = pictureBoxFloorFolder.Size;
				// Runs the reset handler once by hand to do the first scene setup, because no
				// DeviceReset event has fired yet.
				OnResetDevice( device, null);
			} catch (Microsoft.DirectX.DirectXException) {
				// ハードが専用ハードウェアの使用できません。（ビデオなしで起動中のリモートデスクトップ等）
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rebuilds everything tied to the device: back buffer, ball materials and positions, floor
		/// texture, cube map and filters. Any exception ends the process with code -1.
		/// </summary>
		public void OnResetDevice(object sender, EventArgs e) {
			try {
				Microsoft.DirectX.Direct3D.Device device = (Microsoft.DirectX.Direct3D.Device)sender;
				scene.CreateBackBuffer();
				scene.ResetDevice( 4);
				// Fixed start positions of the four balls in world units, two on each side of the
				// origin.
				Vector3[] BallPosition = new Vector3[] { 
				new Vector3( -2500,  1000, -1500 ),
				new Vector3(  1500,  1000, -1500 ),
				new Vector3( -1500,  1000,  1500 ),
				new Vector3(  2500,  1000,  1500 )};
				// Presets 0..3 are set as starting materials; Render replaces them from the gem
				// controls on the next frame.
				for( int i = 0; i < 4; ++ i) {
					BallInfo b = BallInfo.GetPreset(i);
					scene.SetBall(i, b.color.GetColor(), b.diffuse, b.specular.GetColor(), b.specular_power,
						b.reflect, b.refract, b.refract_index);
					scene.SetBallPosition( i, BallPosition[i]);
				}
				// UpdateFloorImage calls GetConfig, which is why SetConfig must come before
				// InitializeGraphics.
				UpdateFloorImage();
				LoadCubeImage();
				
				if ( scene.filter != null) {
					scene.filter.ResetDevice( device, scene.back_frame_buffer);
				}
			} catch (Microsoft.DirectX.DirectXException) {
				System.Environment.Exit(-1);
			} catch (Exception) {
				System.Environment.Exit(-1);
			}
		}
		/// <summary>
		/// Pushes the current floor settings to the scene, and in folder mode starts the folder
		/// loader on the chosen folder before switching the floor image.
		/// </summary>
		private void UpdateFloorImage() {
			Config cfg = GetConfig();
			scene.SetFloorImage( cfg);
			if ( cfg.floorImageMode == FloorImageMode.FolderImages) {
				folderLoader.Start( cfg.floor_folder);
			}
			scene.ChangeFloorImage();
		}

		/// <summary>
		/// Draws one preview frame. It updates timing and fps, swaps folder images when due, moves
		/// the camera, copies slider values into the scene, then renders through the offscreen
		/// buffer and presents.
		/// </summary>
		void Render() {
			Microsoft.DirectX.Direct3D.Device device = scene.device;
			if ( device == null) {
				return;
			}

			// Ticks are unsigned, so tick - last_tick stays correct when Environment.TickCount
			// wraps past int.MaxValue.
			uint tick = (uint)Environment.TickCount;
			int elapsed = 0;
			if ( !first) {
				elapsed = (int)(tick - last_tick);
			}
			first = false;
			fps_tick_acc += elapsed;
			fps_tick_cnt += 1;
			// Averages over just over a second: for example 60 frames in 1010 ms give 1000*60/1010
			// ≈ 59.4 fps.
			if ( fps_tick_acc > 1000) {
				fps = (1000f * fps_tick_cnt) / fps_tick_acc;
				fps_tick_acc = 0;
				fps_tick_cnt = 0;
			}
			last_tick = tick;

			// In folder mode, takes the next preloaded texture once the interval has passed; the
			// table value times 1000 is compared against milliseconds.
			if ( tabControlFloorImage.SelectedTab == tabPageFolder) {
				uint elapse_image = tick - last_image_tick;
				if ( elapse_image > Config.UpdateIntervalFrame[comboBoxUpdateInterval.SelectedIndex] * 1000) {
					// The timer restarts even when Dequeue returns null, so a missing image waits
					// a full interval before the next try.
					last_image_tick = tick;
					FolderLoader.LoadedTexture lt = folderLoader.Dequeue();
					if ( lt != null) {
						scene.SetFloorTexture( lt.textures[0], lt.size, 120);
						// The old thumbnail is disposed before being replaced; the paint handler
						// reads thumbBmp, so it must never point at a disposed bitmap.
						if ( thumbBmp != null) {
							thumbBmp.Dispose();
						}
						thumbBmp = lt.bitmap;
						labelFloorFolder.Visible = ( thumbBmp == null);
						pictureBoxFloorFolder.Refresh();
					}
				}
			}
			anim_delay_tick -= elapsed;
			if ( anim_delay_tick < 0) {
				anim_delay_tick = 0;
			}
			Camera camera = scene.camera;
			// Trackbar hundredths of a degree to radians: 5000 × π / 18000 ≈ 0.873 rad, which is
			// 50 degrees.
			float hfov = (float)(trackBarHFov.Value * Math.PI / 18000);
			float aspect = (float)pictureBoxPreview.Height/pictureBoxPreview.Width;
			// Turns the horizontal fov into the vertical fov in degrees:
			// 2·atan(tan(h/2)·height/width). At 50 degrees with 440×248, tan 25° ≈ 0.466 × 0.564 ≈
			// 0.263, and 2·atan gives about 29.4 degrees.
			camera.fov = (float)(Math.Atan( Math.Tan(hfov/2.0)*aspect )*2*180 /Math.PI);
			// Moves the camera 20% of the way toward the target ball each frame, so changing the
			// target pans smoothly.
			camera.position = camera.position*0.8f + scene.GetBallPosition(targetBallIndex) * 0.2f;
			if ( !isDrag) {
				// rotate_speed eases toward 1.0 (the fixed point of s = 0.05 + 0.95s), so a fling
				// from the mouse decays back to the normal rate.
				rotate_speed = 0.05f + rotate_speed*0.95f;
				// Yaw is a 32-bit angle where 2^32 is a full turn; at speed 1 this adds 2^32 per
				// 30 seconds, one turn every 30 seconds.
				camera.ry += (int)((rotate_speed * elapsed * 65536 * 65536) / 1000 / 30);
				distance_cnt += (elapsed * 65536) / 1000 / 30;
			}

			// Distance swings between 8000 and 12000 with a 30-second period, taken from the low
			// 16 bits of distance_cnt.
			camera.distance = (float)(10000+2000*Math.Sin( (distance_cnt&0xffff)*2*Math.PI/65536.0));
			// Pitch in hundredths of a degree becomes a 32-bit angle: 4500 × 65536 / 36000 = 8192,
			// shifted 16 bits gives 2^29, one eighth of a turn.
			camera.rx = (trackBarPitch.Value * 65536/36000) << 16;
			camera.aspectRatio = (float)pictureBoxPreview.Width / pictureBoxPreview.Height;
			camera.updateProjection();
			camera.view = Matrix.Invert(camera.get_matrix());
			
			scene.repeat_count = trackBarRepeatCount.Value;
			scene.bg_bright = trackBarBgBright.Value/100f;
			scene.floor_bright = trackBarFloorBright.Value/100f;
			scene.floor_reflect = trackBarFloorReflect.Value/100f;
			// Copies the gem materials from the controls every frame, except the gem showing a
			// hovered preset.
			for( int i = 0; i < 4; ++ i) {
				if ( mouseOverBallIndex != i) {
					BallInfo b = GetBallInfo(i);
					scene.SetBall( i, b.color.GetColor(), b.diffuse, b.specular.GetColor(), b.specular_power,
						b.reflect, b.refract, b.refract_index);
				}
			}
			// Any DirectX failure in drawing, other than a handled lost device, ends the process
			// with that error code.
			try {
				scene.Update( elapsed, false);
				device.BeginScene();
				// Shadow and cube map draw to the current target first; the scene is then drawn
				// into the offscreen back_frame_buffer with its own depth surface.
				scene.SetupDraw();
				scene.DrawShadow();
				scene.cull_flip = false;
				scene.DrawCubeMap();

				Surface oldRenderTarget = device.GetRenderTarget(0);
				Surface newRenderTarget = scene.back_frame_buffer.GetSurfaceLevel(0);
				device.SetRenderTarget(0, newRenderTarget);
				Surface oldDepth = device.DepthStencilSurface;
				device.DepthStencilSurface = scene.back_depth_surface;
				
				scene.Draw( camera, -1);
	
				// The saved targets are put back before the filters run, and the surface
				// references taken above are disposed once they are no longer bound.
				device.SetRenderTarget( 0, oldRenderTarget);
				device.DepthStencilSurface = oldDepth;
				oldDepth.Dispose();
				newRenderTarget.Dispose();
				oldRenderTarget.Dispose();
				
				// Blur and bloom work on back_frame_buffer, so they rely on scene.filter existing
				// once any filter checkbox is ticked.
				if ( checkBoxAntiAliasEnable.Checked) {
					scene.filter.DrawBlur( 0.3764706f);
				}
				if (checkBoxBloomFilterEnable.Checked) {
					scene.filter.DrawBloom( 1f);
				}
				if ( checkBoxDispFps.Checked) {
					oldDepth = device.DepthStencilSurface;
					device.DepthStencilSurface = null;	// 2Dテキスト描画では深度は不要

					oldRenderTarget = device.GetRenderTarget(0);
					newRenderTarget= scene.back_frame_buffer.GetSurfaceLevel(0);
					device.SetRenderTarget(0, newRenderTarget);
					string fpsMessage;
					Color fpsColor;
					// FormMain.setFps supplies the text and colour; the text is drawn twice, black
					// offset by 2 pixels and then in colour, to give it a shadow.
					FormMain.setFps( fps, out fpsMessage, out fpsColor);
					scene.DrawFont( 4+2, 0+2, fpsMessage, System.Drawing.Color.Black, 0.4f);
					scene.DrawFont( 4+0, 0+0, fpsMessage, fpsColor, 0.4f);
					device.SetRenderTarget( 0, oldRenderTarget);

					newRenderTarget.Dispose();
					oldRenderTarget.Dispose();
					

					device.DepthStencilSurface = oldDepth;
					oldDepth.Dispose();

				}
				// Copies the finished offscreen image to the device's own back buffer before
				// EndScene and Present.
				Filter.DrawBuffer( device, scene.back_frame_buffer, -1);
				device.EndScene();
				try {
					device.Present();
				}catch (Microsoft.DirectX.Direct3D.DeviceLostException ) {
					int result;
					if ( !device.CheckCooperativeLevel( out result)) {
						if ( result == (int)ResultCode.DeviceLost) {
							// デバイスは失われた
							System.Threading.Thread.Sleep(10);
						} else if ( result == (int)ResultCode.DeviceNotReset) {
							// Reset raises DeviceReset, so OnResetDevice rebuilds the scene
							// resources.
							device.Reset( new PresentParameters[] { this.scene.presentParams});
						}
					}
				}
			} catch ( Microsoft.DirectX.DirectXException ex) {
				// デバイスロストしました、がどうしてか復帰できないのでエラー終了
				System.Environment.Exit( ex.ErrorCode);
			}
		}

		/// <summary>
		/// Called every 10 ms by timer1, which the designer enables from the start; Render returns
		/// at once until a device exists.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e) {
			Render();
		}

		private void trackBarFloorBright_ValueChanged(object sender, System.EventArgs e) {
			labelFloorBright.Text = trackBarFloorBright.Value.ToString() + "%";
		}

		private void trackBarFloorReflect_ValueChanged(object sender, System.EventArgs e) {
			labelFloorReflect.Text = trackBarFloorReflect.Value.ToString() + "%";
		}
		private void trackBarBgBright_ValueChanged(object sender, System.EventArgs e) {
			labelBgBright.Text = trackBarBgBright.Value.ToString() + "%";
		}

		private void trackBarRepeatCount_ValueChanged(object sender, System.EventArgs e) {
			labelRepeatCount.Text = trackBarRepeatCount.Value.ToString() + "回";
		}

		/// <summary>
		/// Integer division shows whole degrees only: 5050 shows as 50.
		/// </summary>
		private void trackBarHFov_ValueChanged(object sender, EventArgs e) {
			labelHFov.Text = (trackBarHFov.Value/100).ToString() + "度";
		}

		private void trackBarPitch_ValueChanged(object sender, EventArgs e) {
			labelPitch.Text = (trackBarPitch.Value/100).ToString() + "度";
		}

		/// <summary>
		/// Tab changes can occur while SetConfig runs before the device exists, and
		/// UpdateFloorImage needs the device.
		/// </summary>
		private void tabControlFloorImage_SelectedIndexChanged(object sender, EventArgs e) {
			if ( scene.device != null) {
				UpdateFloorImage();
			}
		}
		/// <summary>
		/// Fallback loader for floor images GDI+ cannot open: it reads the file as a 2D Direct3D
		/// texture and copies its pixels into a Bitmap, returning null on any failure.
		/// </summary>
		private Bitmap FloorImageTextureLoader( string fn) {
			Device device = null;
			Bitmap bmp = null;
			try {
				ImageInformation info;
				try {
					info = Microsoft.DirectX.Direct3D.TextureLoader.ImageInformationFromFile( fn);
					// Cube and volume files are rejected here, so only plain 2D images get
					// through.
					if ( info.ResourceType != ResourceType.Texture) {
						return null;
					}
				} catch {
					return null;
				}
				int width = info.Width;
				int height = info.Height;
				bmp = new Bitmap( width, height);
				PresentParameters pp = new PresentParameters();
				pp.PresentFlag = PresentFlag.None;
				pp.Windowed = true;
				pp.SwapEffect = SwapEffect.Discard;
				// A temporary device on this form is used only for loading; the finally block
				// disposes it on every exit path, including the early returns.
				device = new Device(
					0,
					Microsoft.DirectX.Direct3D.DeviceType.Hardware,
					this,
					CreateFlags.SoftwareVertexProcessing,
					new PresentParameters[]{ pp});
				// Loads at the file's own size with one mip level in X8R8G8B8, so each pixel is
				// four bytes in blue, green, red, unused order.
				Microsoft.DirectX.Direct3D.Texture texture =
					Microsoft.DirectX.Direct3D.TextureLoader.FromFile( device,
						fn, width, height, 1,
						Usage.None,
						Format.X8R8G8B8,
						Pool.Managed,
						Microsoft.DirectX.Direct3D.Filter.Box, Microsoft.DirectX.Direct3D.Filter.None, 0);
				using ( texture) {
					using ( GraphicsStream stm = texture.LockRectangle(0, LockFlags.ReadOnly)) {
						// Reads the locked texture byte by byte and rebuilds each pixel with
						// SetPixel, dropping the fourth byte.
						for( int y = 0; y < height; ++ y) {
							for( int x = 0; x < width; ++ x) {
								int b = stm.ReadByte();
								int g = stm.ReadByte();
								int r = stm.ReadByte();
								stm.ReadByte();
								bmp.SetPixel( x, y, Color.FromArgb(r, g, b));
							}
						}
					}
					texture.UnlockRectangle(0);
				}
			} catch(Exception) {
				bmp = null;
			} finally {
				if ( device != null) {
					device.Dispose();
				}
			}
			return bmp;
		}		
		/// <summary>
		/// Loads the chosen floor image into an aspect-fitted thumbnail; on any failure the hint
		/// label stays visible and floorImage stays null.
		/// </summary>
		private void textBoxImageFile_TextChanged(object sender, System.EventArgs e) {
			toolTip1.SetToolTip(pictureBoxFloorImage, textBoxImageFile.Text);
			labelFloorImage.Visible = true;
			// The old thumbnail is disposed and cleared first, so a failed load leaves nothing
			// stale on screen.
			if ( floorImage != null) {
				floorImage.Dispose();
			}
			floorImage = null;
			try {
				Bitmap img = null;
				try {
					img = new Bitmap( textBoxImageFile.Text);
				}catch {
					// GDI+ failed, for example on a .dds file, so the Direct3D loader is tried
					// before giving up.
					img = FloorImageTextureLoader(textBoxImageFile.Text);
					if ( img == null) {
						throw new Exception("load failure");
					}
				}
				Size loadSize;
				float imageAspect = (float)img.Width / img.Height;
				float disp_aspect = (float)pictureBoxFloorImage.Width / pictureBoxFloorImage.Height;
				// Fits the image inside the box. For 1920×1080 (aspect 1.78) in 216×148 (aspect
				// 1.46) the image is wider, so the size becomes 216×(1080·216/1920) = 216×121.
				if ( imageAspect < disp_aspect) {
					loadSize = new Size(img.Width*pictureBoxFloorImage.Height/img.Height, pictureBoxFloorImage.Height);
				} else {
					loadSize = new Size( pictureBoxFloorImage.Width, img.Height*pictureBoxFloorImage.Width/img.Width);
				}
				floorImage = new Bitmap( img, loadSize);
				img.Dispose();
				labelFloorImage.Visible = false;
				pictureBoxFloorImage.Refresh();
			}
			catch {
			}
		}

		/// <summary>
		/// Builds a cross-shaped preview of a cube map file: each face is loaded at 64 pixels and
		/// drawn into a 4×3 grid of squares.
		/// </summary>
		private void textBoxCubeFile_TextChanged(object sender, System.EventArgs e) {
			Device device = null;
			toolTip1.SetToolTip(pictureBoxCubeMap, textBoxCubeFile.Text);
			if ( pictureBoxCubeMap.Image != null) {
				pictureBoxCubeMap.Image.Dispose();
			}
			pictureBoxCubeMap.Image = null;
			labelCubeMap.Visible = true;
			try {
				{
				Microsoft.DirectX.Direct3D.ImageInformation info;
				try {
					info = Microsoft.DirectX.Direct3D.TextureLoader.ImageInformationFromFile( textBoxCubeFile.Text);
					// Any file that is not a cube texture leaves the preview empty and shows the
					// hint label.
					if ( info.ResourceType != ResourceType.CubeTexture) {
						return;
					}
				} catch {
					return;
				}
			}
				// Square size is the smaller of a quarter of the width and a third of the height;
				// with the designer size 194×146 both give 48, so the bitmap is 192×144.
				int wd = pictureBoxCubeMap.Width/4;
				int ht = pictureBoxCubeMap.Height/3;
				int size = Math.Min( wd, ht);
				int texWidth = 64;
				Bitmap bmp = new Bitmap( size*4, size*3);
				Bitmap sub = new Bitmap( texWidth, texWidth);
				PresentParameters pp = new PresentParameters();
				pp.PresentFlag = PresentFlag.None;
				pp.Windowed = true;
				pp.SwapEffect = SwapEffect.Discard;
				device = new Device(
					0,
					Microsoft.DirectX.Direct3D.DeviceType.Hardware,
					this,
					CreateFlags.SoftwareVertexProcessing,
					new PresentParameters[]{ pp});
				Microsoft.DirectX.Direct3D.CubeTexture texture = 
					Microsoft.DirectX.Direct3D.TextureLoader.FromCubeFile( device,
						textBoxCubeFile.Text, texWidth, 1,
						Usage.None, Format.X8R8G8B8,
						Pool.Managed,
						Microsoft.DirectX.Direct3D.Filter.Box, Microsoft.DirectX.Direct3D.Filter.None, 0);
				using (texture) {
					for( int index = 0; index < 6; ++ index) {
						// Grid cell for each face in CubeMapFace order PositiveX, NegativeX,
						// PositiveY, NegativeY, PositiveZ, NegativeZ: the top and bottom faces sit
						// above and below the front face, and the back face sits at the far right.
						Point[] pt = new Point[] {
							new Point( 2, 1),
							new Point( 0, 1),
							new Point( 1, 0),
							new Point( 1, 2),
							new Point( 1, 1),
							new Point( 3, 1) 
						};
						// Each face is read as 64×64 pixels of four bytes in blue, green, red,
						// unused order into the reusable sub bitmap, then scaled into its cell.
						using ( GraphicsStream stm = texture.LockRectangle( (CubeMapFace)index, 0, LockFlags.ReadOnly)) {
							for( int y = 0; y < texWidth; ++ y) {
								for( int x = 0; x < texWidth; ++ x) {
									int b = stm.ReadByte();
									int g = stm.ReadByte();
									int r = stm.ReadByte();
									stm.ReadByte();
									sub.SetPixel( x, y, Color.FromArgb(r, g, b));
								}
							}
						}
						texture.UnlockRectangle((CubeMapFace)index, 0);
						using ( Graphics g = Graphics.FromImage(bmp)) {
							g.DrawImage( sub, new Rectangle(pt[index].X*size, pt[index].Y*size, size, size));
						}
					}
				}
				sub.Dispose();
				pictureBoxCubeMap.Image = bmp;
				labelCubeMap.Visible = false;
				
			} catch( Exception) {
			} finally {
				if ( device != null) {
					device.Dispose();
				}
			}
		}
		/// <summary>
		/// Accepts only file drops, shown as a copy.
		/// </summary>
		private void Control_DragOver(object sender, System.Windows.Forms.DragEventArgs e) {
			if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				e.Effect = DragDropEffects.Copy;
			} else {
				e.Effect = DragDropEffects.None;
			}
		}
		/// <summary>
		/// A boxed int is a face index dragged from another face picture, shown as a move and
		/// taking priority over file drops.
		/// </summary>
		private void SixImage_DragOver(object sender, System.Windows.Forms.DragEventArgs e) {
			if ( e.Data.GetDataPresent( typeof(int))) {
				e.Effect = DragDropEffects.Move;
			} else if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
				e.Effect = DragDropEffects.Copy;
			} else {
				e.Effect = DragDropEffects.None;
			}
		}
		private void pictureBoxFloorImage_DoubleClick(object sender, System.EventArgs e) {
			openFileDialog1.Title = "床画像ファイルの指定";
			openFileDialog1.Filter = "画像ファイル (*.bmp;*.jpg;*.png;*.dds)|*.bmp;*.jpg;*.png;*.dds|すべてのファイル (*.*)|*.*";
			if ( openFileDialog1.ShowDialog() == DialogResult.OK) {
				textBoxImageFile.Text = openFileDialog1.FileName;
				UpdateFloorImage();
			}
		}

		/// <summary>
		/// Sends either the single cube file or the six face files, in face order, to the scene,
		/// depending on the selected background tab.
		/// </summary>
		private void LoadCubeImage()
		{
			if ( tabControlBgImage.SelectedIndex == 0) {
				scene.LoadCubeImage(textBoxCubeFile.Text);
			} else {
				scene.LoadCubeImage( new string[] { textBoxPosX.Text, textBoxNegX.Text,textBoxPosY.Text, textBoxNegY.Text,textBoxPosZ.Text, textBoxNegZ.Text} );
			}
		}

		/// <summary>
		/// Skipped until a device exists, so tab changes made by SetConfig before
		/// InitializeGraphics do nothing.
		/// </summary>
		private void tabControlBgImage_SelectedIndexChanged(object sender, EventArgs e) {
			if ( scene.device != null) {
				LoadCubeImage();
			}
		}

		private void pictureBoxCubeMap_DoubleClick(object sender, System.EventArgs e) {
			openFileDialog1.Title = "背景画像ファイルの指定";
			openFileDialog1.Filter = "キューブマップファイル (*.dds)|*.dds|すべてのファイル (*.*)|*.*";
			if ( openFileDialog1.ShowDialog() == DialogResult.OK) {
				textBoxCubeFile.Text = openFileDialog1.FileName;
				LoadCubeImage();
			}
		}

		/// <summary>
		/// Only the first dropped path is used; the loop returns on its first pass. The preview
		/// handler ignores files that are not cube maps.
		/// </summary>
		private void panelCubeMap_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
			if ( e.Data.GetDataPresent(DataFormats.FileDrop)) {
				string[] strArray = (string[])e.Data.GetData(DataFormats.FileDrop, false);
				for( int i = 0; i < strArray.Length; ++ i) {
					string strPath = strArray[i];
					textBoxCubeFile.Text = strPath;
					LoadCubeImage();
					return;
				}
			}
		}

		/// <summary>
		/// The sender's Tag picks the face. Only GDI+ formats give a thumbnail; for others the face
		/// label stays visible.
		/// </summary>
		private void textBoxSixImage_TextChanged(object sender, EventArgs e) {
			int idx = int.Parse((string)((TextBox)sender).Tag);
			toolTip1.SetToolTip(SixImagePictureBoxList[idx], SixImageTextBoxList[idx].Text);
			if ( SixImagePictureBoxList[idx].Image != null) {
				SixImagePictureBoxList[idx].Image.Dispose();
			}
			SixImagePictureBoxList[idx].Image = null;
			SixImageLabelList[idx].Visible = true;
			try {
				SixImagePictureBoxList[idx].Image = new Bitmap( SixImageTextBoxList[idx].Text);
				SixImageLabelList[idx].Visible = false;
			}
			catch {
			}
		}

		/// <summary>
		/// Handles a drop on a face panel: an int payload swaps the two faces' file names, and a
		/// file drop sets this face to the first path. Both then reload all six faces into the
		/// scene.
		/// </summary>
		private void DropCubeImage( int drop_index,  System.Windows.Forms.DragEventArgs e)
		{
			if ( e.Data.GetDataPresent( typeof(int))) {
				int drag_index = (int)e.Data.GetData(typeof(int));
				// Dropping a face on itself changes nothing.
				if ( drop_index == drag_index) {
					return;
				}
				string tmp = SixImageTextBoxList[drag_index].Text;
				// Each assignment fires textBoxSixImage_TextChanged, so both thumbnails reload as
				// well.
				SixImageTextBoxList[drag_index].Text = SixImageTextBoxList[drop_index].Text;
				SixImageTextBoxList[drop_index].Text = tmp;
				scene.LoadCubeImage( new string[] { textBoxPosX.Text, textBoxNegX.Text, textBoxPosY.Text, textBoxNegY.Text, textBoxPosZ.Text, textBoxNegZ.Text});
				return;
			} 
			if ( e.Data.GetDataPresent(DataFormats.FileDrop)) {
				string[] strArray = (string[])e.Data.GetData(DataFormats.FileDrop, false);
				for( int i = 0; i < strArray.Length; ++ i) {
					string strPath = strArray[i];
					SixImageTextBoxList[drop_index].Text = strPath;
					scene.LoadCubeImage( new string[] { textBoxPosX.Text,textBoxNegX.Text,textBoxPosY.Text, textBoxNegY.Text,textBoxPosZ.Text,textBoxNegZ.Text } );
					return;
				}
			}
		}
		/// <summary>
		/// The panel's Tag gives the target face index.
		/// </summary>
		private void SixImage_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
			int drop_index = int.Parse((string)((Panel)sender).Tag);
			DropCubeImage( drop_index, e);
		}

		/// <summary>
		/// Remembers which face was pressed and where, so SixImage_MouseMove can tell a drag from a
		/// click.
		/// </summary>
		private void SixImage_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			if ( (e.Button & MouseButtons.Left) != 0) {
				drag_index = int.Parse((string)((PictureBox)sender).Tag);
				drag_pos = new Point( e.X, e.Y);
			}
		}

		/// <summary>
		/// Starts a face drag once the pointer moves further than the system drag size from the
		/// press point, carrying the pressed face index as a boxed int.
		/// </summary>
		private void SixImage_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			if ( (e.Button & MouseButtons.Left) != 0) {
				int index = int.Parse((string)((PictureBox)sender).Tag);
				if ( drag_index >= 0) {
					int dx = Math.Abs( e.X - drag_pos.X);
					int dy = Math.Abs( e.Y - drag_pos.Y);
					Size dragsize = SystemInformation.DragSize;
					if ( dx > dragsize.Width || dy > dragsize.Height) {
						SixImagePictureBoxList[index].DoDragDrop( drag_index, DragDropEffects.Move);
					}
				}
			}
		}

		/// <summary>
		/// Picks one face image by dialog and reloads the background from the selected tab.
		/// </summary>
		private void SixImage_DoubleClick(object sender, EventArgs e) {
			int idx = int.Parse((string)((PictureBox)sender).Tag);
			openFileDialog1.Title = "背景画像（" + SixImageNameList[idx] + "）ファイルの指定";
			openFileDialog1.Filter = "画像ファイル (*.bmp;*.jpg;*.png;*.dds)|*.bmp;*.jpg;*.png;*.dds|すべてのファイル (*.*)|*.*";
			if ( openFileDialog1.ShowDialog() == DialogResult.OK) {
				SixImageTextBoxList[idx].Text = openFileDialog1.FileName;
				LoadCubeImage();
			}
		}

		/// <summary>
		/// Takes the first dropped path that exists: a file selects the file page and a folder
		/// selects the folder page, then the floor is refreshed.
		/// </summary>
		private void tabControlFloorImage_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
			if ( e.Data.GetDataPresent(DataFormats.FileDrop)) {
				string[] strArray = (string[])e.Data.GetData(DataFormats.FileDrop, false);
				for( int i = 0; i < strArray.Length; ++ i) {
					string strPath = strArray[i];
					if ( File.Exists( strPath)) {
						textBoxImageFile.Text = strPath;
						tabControlFloorImage.SelectedTab = tabPageFile;
						UpdateFloorImage();
						return;
					} else if ( Directory.Exists( strPath)) {
						textBoxFloorFolder.Text = strPath;
						tabControlFloorImage.SelectedTab = tabPageFolder;
						UpdateFloorImage();
						return;
					}
				}
			}
		}

		/// <summary>
		/// Keeps the read-only total box in step with the four counts.
		/// </summary>
		private void numericUpDownGemsCount_ValueChanged(object sender, EventArgs e) {
			textBoxTotalCount.Text = GetTotalGemsCount().ToString();
		}
		/// <summary>
		/// Sum of the four gem counts; each is capped at 32 by its control, so the total is at most
		/// 128.
		/// </summary>
		public int GetTotalGemsCount() {
			decimal total = numericUpDownGem1Count.Value + numericUpDownGem2Count.Value + numericUpDownGem3Count.Value + numericUpDownGem4Count.Value;
			return (int)total;
		}

		/// <summary>
		/// Records the start point and tick for movement deltas; a left or right press stops the
		/// automatic rotation in Render while the button is held.
		/// </summary>
		private void pictureBoxPreview_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			lastPoint = new Vector2(e.X, e.Y);
			lastDragTick = (uint)Environment.TickCount;
			if ( (e.Button & MouseButtons.Left) != 0) {
				isDrag = true;
			} else if ( (e.Button & MouseButtons.Right) != 0) {
				isDrag = true;
			}
		}

		/// <summary>
		/// Turns preview drags into camera and count changes, using the movement since the last
		/// event.
		/// </summary>
		private void pictureBoxPreview_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			Vector2 point;
			point = new Vector2(e.X, e.Y);
			uint now = (uint)Environment.TickCount;
			uint dt = now - lastDragTick;
			// Two events in the same tick are skipped, since dt is a divisor in the speed below.
			if ( dt == 0) {
				return;
			}
			Vector2 delta = point-lastPoint;
			Camera camera = scene.camera;
			if ( (e.Button & MouseButtons.Left) != 0) {
				// 回転
				camera.ry += (int)(delta.X *50f) << 16;
				// Converts the drag to Render's speed unit, where 1.0 is a turn per 30 seconds.
				// For example 10 pixels in 10 ms give 10×50×30000/10/65536 ≈ 22.9, which then
				// decays.
				rotate_speed = (delta.X*50f*1000*30/dt)/65536f;
				int new_pitch = trackBarPitch.Value;
				// Vertical movement changes pitch at the same angle scale, about 27 hundredths of
				// a degree per pixel, clamped to the trackbar's 2000..16000.
				new_pitch += (int)(delta.Y * 50 * (36000f/65536f));
				new_pitch = Math.Min(Math.Max(2000, new_pitch), 16000);
				trackBarPitch.Value = new_pitch;
			} else if ( (e.Button & MouseButtons.Right) != 0) {
				float new_hfov = trackBarHFov.Value;
				// Right drag zooms: every pixel right or down narrows the fov by 0.1 degree,
				// clamped to 500..17500.
				new_hfov -= (delta.X + delta.Y)*10;
				new_hfov = Math.Min(Math.Max(500, new_hfov), 17500);
				trackBarHFov.Value = (int)new_hfov;
			} else if ( (e.Button & MouseButtons.Middle) != 0) {
				// Middle drag changes the selected gem's count by one for every 4 pixels of
				// vertical movement, and dragging down lowers it.
				float step = 4;
				NumericUpDown ctl = GemNumericUpDownList[tabControlGems.SelectedIndex];
				
				int steps = (int)(delta.Y/step);
				// Keeps the leftover pixels: with delta.Y = 10 there are 2 steps, and lastPoint is
				// left 2 pixels behind so the remainder counts toward the next step.
				point.Y = point.Y + (-delta.Y + steps*step);
				decimal value = ctl.Value - steps;
				ctl.Value = Math.Min(Math.Max(ctl.Minimum, value) , ctl.Maximum);
			}
			lastPoint = point;
			lastDragTick = now;
		}

		/// <summary>
		/// The delay is set only after a real left or right drag.
		/// </summary>
		private void pictureBoxPreview_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			if ( isDrag) {
				anim_delay_tick = 3000;
			}
			isDrag = false;
		}

		/// <summary>
		/// Chooses the ball whose projected centre is nearest the cursor: each position goes
		/// through view×projection, divides by W and maps from -1..1 to pixels with Y flipped. It
		/// then selects that gem tab and makes the camera follow it.
		/// </summary>
		private void pictureBoxPreview_DoubleClick(object sender, System.EventArgs e) {
			Point clickPos = pictureBoxPreview.PointToClient( Cursor.Position);
			int minIndex = 0;
			// A ball more than 10000 pixels away is never chosen, and if none qualifies index 0 is
			// used.
			double minLength = 10000;
			Camera camera = scene.camera;
			for( int i = 0; i < 4; ++ i) {
				Vector3 pos = scene.GetBallPosition(i);
				Vector4 pos4 = new Vector4( pos.X, pos.Y, pos.Z, 1);
				Matrix proj = camera.view*camera.projection;
				Vector4 hpos = Vector4.Transform( pos4, proj);
				Vector2 point = new Vector2( hpos.X/hpos.W, hpos.Y/hpos.W);
				
				point.X = (point.X*0.5f+0.5f)*pictureBoxPreview.Width;
				point.Y = (0.5f-point.Y*0.5f)*pictureBoxPreview.Height;
				float dx = point.X - clickPos.X;
				float dy = point.Y - clickPos.Y;
				double length = Math.Sqrt( dx*dx + dy*dy);
				if ( length < minLength) {
					minLength = length;
					minIndex = i;
				}
			}
			tabControlGems.SelectedIndex = minIndex;
			targetBallIndex = minIndex;
		}

		/// <summary>
		/// Starts the dialog at the current folder and reloads the floor only when a new folder is
		/// confirmed.
		/// </summary>
		private void pictureBoxFloorFolder_DoubleClick(object sender, EventArgs e) {
			folderBrowserDialog1.Description = "画像ファイルを検索するフォルダを指定して下さい。";
			folderBrowserDialog1.SelectedPath = textBoxFloorFolder.Text;
			if ( folderBrowserDialog1.ShowDialog() == DialogResult.OK) {
				textBoxFloorFolder.Text = folderBrowserDialog1.SelectedPath;
				UpdateFloorImage();
			}
		}

		/// <summary>
		/// Only the tooltip changes here; the folder is loaded when UpdateFloorImage runs.
		/// </summary>
		private void textBoxFloorFolder_TextChanged(object sender, System.EventArgs e) {
			toolTip1.SetToolTip(pictureBoxFloorFolder, textBoxFloorFolder.Text);
		}

		/// <summary>
		/// Builds the selected gem's BallInfo the same way GetBallInfo does and writes it out with
		/// Dump; the button is created hidden.
		/// </summary>
		private void buttonDumpBallInfo_Click(object sender, System.EventArgs e) {
			int index = tabControlGems.SelectedIndex;
			
			GemControl ctl = GemControlList[index];
			BallInfo bi = new BallInfo( 
				IColor.FromColor( ctl.pictureBoxMaterialColor.BackColor),
				ctl.trackBarDiffuse.Value*0.01f,
				IColor.FromColor( ctl.pictureBoxSpecular.BackColor),
				ctl.trackBarSpecularPower.Value,
				ctl.trackBarReflect.Value*0.01f,
				ctl.trackBarRefract.Value*0.01f,
				ctl.trackBarRefractIndex.Value*0.1f );
			bi.Dump();
		}

		/// <summary>
		/// Centres the thumbnail; a thumbnail larger than the box gets negative offsets and is
		/// cropped evenly.
		/// </summary>
		private void pictureBoxFloorFolder_Paint(object sender, PaintEventArgs e) {
			if ( thumbBmp != null) {
				Point pt = new Point();
				pt.X = (pictureBoxFloorFolder.Width - thumbBmp.Width) / 2;
				pt.Y = (pictureBoxFloorFolder.Height - thumbBmp.Height) / 2;
				e.Graphics.DrawImage( thumbBmp, pt);
			}
		}

		private void pictureBoxFloorImage_Paint(object sender, PaintEventArgs e) {
			if ( floorImage != null) {
				Point pt = new Point();
				pt.X = (pictureBoxFloorImage.Width - floorImage.Width) / 2;
				pt.Y = (pictureBoxFloorImage.Height - floorImage.Height) / 2;
				e.Graphics.DrawImage( floorImage, pt);			
			}
		}

		/// <summary>
		/// The camera follows the gem being edited.
		/// </summary>
		private void tabControlGems_SelectedIndexChanged(object sender, EventArgs e) {
			targetBallIndex = tabControlGems.SelectedIndex;
		}

		/// <summary>
		/// Applies a preset to the selected gem's controls. Clearing mouseOverBallInfo stops
		/// MouseLeave from putting the old material back.
		/// </summary>
		private void buttonPreset_Click(object sender, EventArgs e) {
			int preset_index = int.Parse((string)((Button)sender).Tag);
			
			BallInfo b = BallInfo.GetPreset( preset_index);
			int cur = tabControlGems.SelectedIndex;
			SetBallInfo( cur, b);
			mouseOverBallInfo = null;
		}

		/// <summary>
		/// Previews a preset on hover: saves the gem's current settings, sends the preset to the
		/// scene, and marks the gem so Render leaves it alone.
		/// </summary>
		private void buttonPreset_MouseEnter(object sender, EventArgs e) {
			int cur = tabControlGems.SelectedIndex;
			mouseOverBallInfo = GetBallInfo(cur);
			
			int preset_index = int.Parse((string)((Button)sender).Tag);
			BallInfo b = BallInfo.GetPreset( preset_index);
			scene.SetBall( cur, b.color.GetColor(), b.diffuse, b.specular.GetColor(), b.specular_power,
							b.reflect, b.refract, b.refract_index);
			mouseOverBallIndex = cur;
		}

		/// <summary>
		/// Restores the saved material unless a click already applied the preset, then lets Render
		/// update the gem again.
		/// </summary>
		private void buttonPreset_MouseLeave(object sender, EventArgs e) {
			if ( mouseOverBallInfo != null) {
				BallInfo b = mouseOverBallInfo;
				int cur = tabControlGems.SelectedIndex;
				scene.SetBall( cur, b.color.GetColor(), b.diffuse, b.specular.GetColor(), b.specular_power,
					b.reflect, b.refract, b.refract_index);
			}
			mouseOverBallIndex = -1;
		}

		/// <summary>
		/// Applies the pitch while the thumb is dragged, using the same conversion as Render.
		/// </summary>
		private void trackBarPitch_Scroll(object sender, EventArgs e) {
			scene.camera.rx = (trackBarPitch.Value * 65536/36000) << 16;
		}

		/// <summary>
		/// Gives the preview focus when the pointer enters it.
		/// </summary>
		private void pictureBoxPreview_MouseEnter(object sender, EventArgs e) {
			pictureBoxPreview.Focus();
		}

		/// <summary>
		/// Any left-button move over the gem tabs starts a text drag carrying the selected tab
		/// index.
		/// </summary>
		private void tabControlGems_MouseMove(object sender, MouseEventArgs e) {
			if ( (e.Button & MouseButtons.Left) != 0) {
				DataObject data = new DataObject( DataFormats.Text, tabControlGems.SelectedIndex.ToString());
				tabControlGems.DoDragDrop( data, DragDropEffects.Copy);
			}
		}

		/// <summary>
		/// Accepts the drop only over the tab header strip, above ItemSize.Height in client
		/// coordinates.
		/// </summary>
		private void tabControlGems_DragOver(object sender, System.Windows.Forms.DragEventArgs e) {
			e.Effect = DragDropEffects.None;
			if ( e.Data.GetDataPresent( DataFormats.Text)) {
				if ( tabControlGems.PointToClient( new Point( e.X, e.Y)).Y < tabControlGems.ItemSize.Height) {
					e.Effect = DragDropEffects.Copy;
				}
			}
		}

		/// <summary>
		/// Copies the dragged gem's material onto the tab under the pointer and selects it; outside
		/// every tab, drop_index stays at the source and nothing happens.
		/// </summary>
		private void tabControlGems_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
			if ( e.Data.GetDataPresent( DataFormats.Text)) {
				int source_index = int.Parse( (string)e.Data.GetData( DataFormats.Text, false));
				int drop_index = source_index;
				for( int i = 0; i < tabControlGems.TabCount; ++ i) {
					Rectangle r = tabControlGems.GetTabRect( i);
					Rectangle pt = new Rectangle( tabControlGems.PointToClient( new Point( e.X, e.Y)), new Size(1, 1));
					if ( r.Contains( pt)) {
						drop_index = i;
						break;
					}
				}
				if ( source_index == drop_index) {
					return;
				}
				SetBallInfo(drop_index, GetBallInfo(source_index));
				tabControlGems.SelectedIndex = drop_index;
			}
		}

		/// <summary>
		/// The desktop camera option is enabled only in the each-monitor mode; both radio handlers
		/// keep this in step.
		/// </summary>
		private void radioButtonMultiMonitorEach_CheckedChanged(object sender, EventArgs e) {
			checkBoxDesktopCamera.Enabled = radioButtonMultiMonitorEach.Checked;
		}

		private void radioButtonMultiMonitorUnited_CheckedChanged(object sender, EventArgs e) {
			checkBoxDesktopCamera.Enabled = !radioButtonMultiMonitorUnited.Checked;
		}
		/// <summary>
		/// Puts focus on OK when the form loads.
		/// </summary>
		private void FormOptions_Load(object sender, System.EventArgs e) {
			buttonOK.Focus();
		}
	}
}
