/*
 * Runs a screensaver that, depending on the command line, renders full screen on every monitor,
 * paints a still image into a given parent window as a preview, or opens the options dialog. On
 * the full-screen path, the constructor reads the config, captures each monitor and opens one
 * borderless touch window per screen. InitializeGraphics then builds a Direct3D device and a Scene
 * for each adapter that accepts one. ShowScreenSaver calls Render and Application.DoEvents in a
 * loop until the form is gone. Each Render call reads mouse or touch input, steers the first
 * scene's camera and clones it to the others, then advances, draws and presents every scene,
 * resetting lost devices. OnResetDevice rebuilds a scene's resources and ball layout on every
 * device reset, and a key press, a QUIT click or tap, or focus leaving every window ends the
 * program.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace DRATATIA
{
    public class FormMain : Form
    {
        /// <summary>
        /// Caption used for every message box this class shows.
        /// </summary>
        internal static string appTitle = "Lorvovel's Gems Screensaver";

        /// <summary>
        /// One drag sample: horizontal pixels moved in a frame and that frame's length in
        /// milliseconds. Render keeps the last four to estimate the speed at which a drag was
        /// released.
        /// </summary>
        private struct MouseInfo
        {
            public int mdx;
            public int tick;

            public MouseInfo(int mdx, int tick)
            {
                this.mdx = mdx;
                this.tick = tick;
            }
        }

        /// <summary>
        /// Nonzero only in preview mode. timer1_Tick and OnResize return at once while it is zero,
        /// so the full-screen path never creates the preview Graphics or Bitmap.
        /// </summary>
        private IntPtr parentWindow = IntPtr.Zero;
        private MyNativeWindow nw;
        Graphics pg;
        /// <summary>
        /// Image loaded from an embedded resource in OnResize and stretched over the parent window
        /// on every timer tick.
        /// </summary>
        Bitmap preview_image;

        /// <summary>
        /// One TouchForm per entry of Screen.AllScreens, in the same order, so
        /// forms[scene.screenIndex] is the window on a scene's monitor.
        /// </summary>
        List<TouchForm> forms = new List<TouchForm>();

        /// <summary>
        /// Screen captures taken in the constructor, indexed like Screen.AllScreens. Each scene is
        /// given one of them as its desktop image.
        /// </summary>
        Bitmap[] desktopImages;
        /// <summary>
        /// Union of the bounds of every screen that has a scene. The union is grown from a
        /// rectangle pinned at (0,0), so it always contains the origin.
        /// </summary>
        Rectangle fullDesktopBounds;

        /// <summary>
        /// Index of the scene whose Present last reported DeviceNotReset. It stays -1 until that
        /// first happens and chooses which DeviceId is reset.
        /// </summary>
        int resetDeviceIndex = -1;
        /// <summary>
        /// Number of frames in which some device reported DeviceNotReset. Its value picks between a
        /// single direct reset and the reordered group reset.
        /// </summary>
        int deviceNotResetCount = 0;

        FolderLoader folderLoader;

        /// <summary>
        /// Intro progress from 0 to 1. Render adds d_tick / 10000, so it reaches 1 after ten
        /// seconds of frames, and any left or middle drag jumps it straight to 1.
        /// </summary>
        float opening_fade = 0f;

        /// <summary>
        /// Tick of the previous frame, kept as uint so the subtraction in Render stays correct when
        /// Environment.TickCount wraps.
        /// </summary>
        uint last_tick;

        float fps = 0f;
        /// <summary>
        /// Milliseconds and frames counted since the last fps update. Both are cleared each time
        /// more than a second has built up.
        /// </summary>
        int fps_tick_acc;
        int fps_tick_cnt;

        /// <summary>
        /// Time of the last floor-image swap in folder mode. It is also advanced when the loader
        /// had nothing ready, so the next attempt waits a full interval.
        /// </summary>
        uint last_image_tick;

        /// <summary>
        /// Pointer position of the previous frame, used to turn positions into deltas. While touch
        /// is active it stays frozen, so those deltas are zero and only stroke motion counts.
        /// </summary>
        Point lastCursorPosition;
        /// <summary>
        /// Milliseconds without movement, buttons or pinch. Past 3000 the cursor is hidden.
        /// </summary>
        int cursorStopTick;
        /// <summary>
        /// Countdown in milliseconds, set to 3000 by any wheel, drag or touch input. While it is
        /// above 0, steady auto rotation pauses and the camera info overlay can be shown.
        /// </summary>
        int cameraControlTick;
        /// <summary>
        /// Rotation rate as a multiple of the steady auto rate: 1.0 gives one full turn of ry every
        /// 30 seconds.
        /// </summary>
        float rotate_speed = 0;

        /// <summary>
        /// Mouse buttons seen on the previous frame, so a hotspot click fires only on the frame the
        /// left button goes down.
        /// </summary>
        MouseButtons lastMouseButtons;
        bool lastIsTouch = false;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// One Scene per created device, in adapter order. The device list passed to FolderLoader
        /// has the same order.
        /// </summary>
        private List<Scene> scenes = new List<Scene>();
        private Config cfg;
        /// <summary>
        /// Tracks the cursor state so that CursorHide and CursorShow call Cursor.Hide and
        /// Cursor.Show only when the state changes.
        /// </summary>
        bool isCursorShow = true;
        private Timer timer1;

        /// <summary>
        /// True until the first frame finishes, so that frame uses d_tick 0 instead of a delta from
        /// an unset last_tick.
        /// </summary>
        bool first = true;
        bool exiting = false;

        /// <summary>
        /// Phase of the camera distance oscillation. Only its upper 16 bits feed the sine in
        /// Render.
        /// </summary>
        int distance_cnt = -805306368;

        /// <summary>
        /// Camera y position, moved by middle-button drags and kept within ±10000.
        /// </summary>
        float cameraTargetHeight = -1000;

        /// <summary>
        /// Toggled by the change hotspot. When it is off, no steady rotation happens once the
        /// 3-second control window ends.
        /// </summary>
        bool isAutoRotate = true;

        /// <summary>
        /// Holds at most four MouseInfo samples. The oldest is dropped before each new one is
        /// added.
        /// </summary>
        Queue<MouseInfo> mouseInfo = new Queue<MouseInfo>();

        /// <summary>
        /// Full-screen constructor. The preview path uses the overload that takes a parent handle
        /// instead.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
            this.cfg = Config.read();
            // In single-view desktop-camera mode the floor is forced to full brightness, no
            // reflection and a single repeat, whatever the saved values are.
            if (!cfg.multi_display_one_view && cfg.desktop_camera)
            {
                cfg.floor_bright = 100;
                cfg.floor_reflect = 0;
                cfg.repeat_count = 1;
            }
            
            {
                // Scene.isDragonBall becomes true only when one of the four ball kinds has exactly
                // 7 balls and the other three have 0. For example, {0,7,0,0} sets it and {7,1,0,0}
                // does not.
                bool b = false;
                if (cfg.ball_count[0] == 7
                    && cfg.ball_count[1] == 0 && cfg.ball_count[2] == 0 && cfg.ball_count[3] == 0)
                {
                    b = true;
                }
                if (cfg.ball_count[0] == 0 && cfg.ball_count[1] == 7
                    && cfg.ball_count[2] == 0 && cfg.ball_count[3] == 0)
                {
                    b = true;
                }
                if (cfg.ball_count[0] == 0 && cfg.ball_count[1] == 0 && cfg.ball_count[2] == 7
                    && cfg.ball_count[3] == 0)
                {
                    b = true;
                }
                if (cfg.ball_count[0] == 0 && cfg.ball_count[1] == 0 && cfg.ball_count[2] == 0
                    && cfg.ball_count[3] == 7)
                {
                    b = true;
                }
                Scene.isDragonBall = b;
            }

            // Each screen is captured before its own black TouchForm is shown over it. The arrays
            // desktopImages and forms therefore line up with Screen.AllScreens.
            this.desktopImages = new Bitmap[Screen.AllScreens.Length];
            for (int i = 0; i < Screen.AllScreens.Length; i++)
            {
                this.desktopImages[i] = ScreenCapture.getScreenImage(Screen.AllScreens[i]);

                // Each touch window is owned by this form and sends its key and wheel events to
                // the same handlers as the main form, so input on any monitor acts alike.
                TouchForm tmpForm = new TouchForm();
                forms.Add(tmpForm);
                this.AddOwnedForm(tmpForm);
                tmpForm.KeyDown += new KeyEventHandler(FormMain_KeyDown);
                tmpForm.MouseWheel += new MouseEventHandler(FormMain_MouseWheel);

                tmpForm.BackColor = Color.Black;
                tmpForm.ShowInTaskbar = false;
                tmpForm.FormBorderStyle = FormBorderStyle.None;
                tmpForm.TopMost = true;
                tmpForm.Show();
                // Bounds are applied after Show so that the window covers exactly screen i.
                tmpForm.Bounds = Screen.AllScreens[i].Bounds;
                tmpForm.TopMost = true;
            }

            this.KeyDown += new KeyEventHandler(FormMain_KeyDown);
            this.MouseWheel += new MouseEventHandler(FormMain_MouseWheel);

            // Hidden here directly rather than through CursorHide, so isCursorShow stays true. In
            // this mode Render never reaches the cursor-idle code that would call CursorHide or
            // CursorShow.
            if (!cfg.multi_display_one_view && cfg.desktop_camera)
            {
                Cursor.Hide();
            }

            // Baseline pointer position, so the first frame sees no mouse movement.
            lastCursorPosition = Cursor.Position;
            last_image_tick = (uint)Environment.TickCount;
        }

        /// <summary>
        /// Cuts the device name at its first NUL character so it can be compared with the adapter's
        /// DeviceName; for example, "ABC\0xyz" becomes "ABC". Under ASCII encoding, any non-ASCII
        /// character becomes '?'.
        /// </summary>
        private static String GetScreenDeviceName(Screen screen)
        {
            byte[] b = System.Text.Encoding.ASCII.GetBytes(screen.DeviceName);


            int length = b.Length;
            for (int i = 0; i < b.Length; i++)
            {
                if (b[i] == '\0')
                {
                    length = i;
                    break;
                }
            }

            return System.Text.Encoding.ASCII.GetString(b, 0, length);
        }

        /// <summary>
        /// Integer midpoint, with division rounding toward zero. For Left -1920 and Right 0, X is
        /// -960.
        /// </summary>
        private static Point GetCenterPoint(Rectangle r)
        {
            return new Point((r.Left + r.Right) / 2, (r.Top + r.Bottom) / 2);
        }

        /// <summary>
        /// Preview constructor. The form itself is fully transparent, and all drawing goes straight
        /// to the parent window's Graphics.
        /// </summary>
        public FormMain(IntPtr parent)
        {
            this.InitializeComponent();
            this.Opacity = 0;

            this.parentWindow = parent;
            this.nw = new MyNativeWindow(this.parentWindow);

            // Called before the timer starts so that the Graphics and Bitmap exist, because
            // timer1_Tick dereferences both without checking.
            this.OnResize(EventArgs.Empty);
            this.timer1.Start();
        }

        /// <summary>
        /// Stretches preview_image over the parent's visible clip rectangle on every tick of the
        /// WinForms timer.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (this.parentWindow == IntPtr.Zero)
                return;
            pg.DrawImage(this.preview_image, this.pg.VisibleClipBounds);
        }

        /// <summary>
        /// Only acts in preview mode, where it rebuilds the drawing surface so it matches the
        /// parent's current size.
        /// </summary>
        protected override void OnResize(EventArgs ea)
        {
            if (this.parentWindow == IntPtr.Zero)
                return;
            // Each resize makes a new Graphics and Bitmap and disposes the old ones.
            if (this.pg != null)
                this.pg.Dispose();
            if (this.preview_image != null)
                this.preview_image.Dispose();
            this.pg = Graphics.FromHwnd(this.parentWindow);
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("ZENRADEX.Content.preview.png"))
            {
                this.preview_image = new Bitmap(s);
            }
            base.OnResize(ea);
        }

        /// <summary>
        /// Any of the four close-type messages starts Application.Exit once and is not passed on.
        /// WM_WINDOWPOSCHANGED is swallowed, and the system command 0xF180 is answered with 1
        /// without reaching the base class.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_MESSAGE.WM_DESTROY:
                case WM_MESSAGE.WM_QUIT:
                case WM_MESSAGE.WM_CLOSE:
                case WM_MESSAGE.WM_NCDESTROY:
                    // Mono's Application.Exit closes each form with WM_CLOSE, which comes back
                    // here: the second time the message takes its default course.
                    if (this.exiting)
                        break;
                    this.exiting = true;
                    Application.Exit();
                    return;
                // Returned without calling base.WndProc, so the form's default handling of
                // position and size changes never runs.
                case WM_MESSAGE.WM_WINDOWPOSCHANGED:
                    return;
                case WM_MESSAGE.WM_SYSCOMMAND:
                    if (m.WParam.ToInt32() == 0xF180)
                    {
                        m.Result = new IntPtr(1);
                        return;
                    }
                    break;
                default:
                    break;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// The Graphics is disposed even when disposing is false. The timer goes with components,
        /// which is only disposed when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.pg != null)
                this.pg.Dispose();
            if (this.nw != null)
                this.nw.DestroyHandle();
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer is created inside components so that Dispose frees it. The form is borderless,
        /// black, maximized and kept off the taskbar.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);

            this.SuspendLayout();

            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(300, 300);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormMain";
            this.ShowInTaskbar = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Deactivate += new System.EventHandler(this.FormMain_Deactivate);
            this.Load += new System.EventHandler(this.FormMain_Load);

            this.ResumeLayout(false);
        }

        /// <summary>
        /// "/s" runs full screen, and "/p" followed by a window handle runs the preview. Any other
        /// first argument, or none, opens the options dialog. The comparison is case-insensitive,
        /// but a value such as "/s:1" is not an exact match.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Relative paths in the config resolve against the working directory, for example
            // through Path.GetFullPath in OnResetDevice, so it is moved to the executable's folder
            // first.
            Environment.CurrentDirectory = Application.StartupPath;

            Scene.initStarPosition();

            if (args.Length > 0)
            {
                if (args[0].ToLower() == "/s")
                {
                    ShowScreenSaver();
                }
                else if (args[0].ToLower() == "/p")
                {
                    // The handle is parsed as an unsigned decimal number. A zero handle starts
                    // nothing.
                    IntPtr parent = (IntPtr)uint.Parse(args[1]);
                    if (parent != IntPtr.Zero)
                    {
                        Application.Run(new FormMain(parent));
                    }
                }
                else
                {
                    ShowOptions();
                }
            }
            else
            {
                ShowOptions();
            }
        }

        /// <summary>
        /// Render runs back to back with DoEvents instead of on a timer, so the frame rate is not
        /// capped here. The loop ends when the form's handle is destroyed, and the using block then
        /// disposes the form.
        /// </summary>
        private static void ShowScreenSaver()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            using (FormMain form = new FormMain())
            {
                // Device creation must succeed before the form is shown. Otherwise a message box
                // reports the failure and nothing runs.
                if (!form.InitializeGraphics())
                {
                    MessageBox.Show("DirectXの初期化に失敗しました。", FormMain.appTitle);
                    return;
                }

                form.Show();
                while (form.Created)
                {
                    form.Render();
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// If the saved config cannot be applied to the dialog, a default Config is loaded instead.
        /// The config is written back only when the dialog closes with OK.
        /// </summary>
        private static void ShowOptions()
        {
            FormOptions form = new FormOptions();
            Config cfg = Config.read();
            if (!form.SetConfig(cfg))
            {
                form.SetConfig(new Config());
            }
            if (!form.InitializeGraphics())
            {
                MessageBox.Show("DirectXの初期化に失敗しました。", FormMain.appTitle);
                form.Dispose();
                return;
            }

            DialogResult r = form.ShowDialog();
            if (r == DialogResult.OK)
            {
                form.WriteConfig();
            }
            form.Dispose();
        }

        /// <summary>
        /// For each adapter, a full-screen device is created at the adapter's current display mode.
        /// Hardware, then mixed, then software vertex processing is tried, and the first one that
        /// constructs is kept. Adapters for which all three fail are skipped.
        /// </summary>
        private bool InitializeGraphics()
        {
            {
                try
                {
                    List<Device> devices = new List<Device>();
                    foreach (AdapterInformation adapter in Manager.Adapters)
                    {
                        PresentParameters parameters = new PresentParameters();
                        parameters.Windowed = false;
                        parameters.BackBufferFormat = Format.X8R8G8B8;
                        parameters.EnableAutoDepthStencil = true;
                        parameters.AutoDepthStencilFormat = DepthFormat.D16;
                        parameters.BackBufferWidth = adapter.CurrentDisplayMode.Width;
                        parameters.BackBufferHeight = adapter.CurrentDisplayMode.Height;
                        parameters.SwapEffect = SwapEffect.Discard;

                        Device device = null;
                        foreach (CreateFlags flag in new CreateFlags[]{
                            CreateFlags.HardwareVertexProcessing,
                            CreateFlags.MixedVertexProcessing,
                            CreateFlags.SoftwareVertexProcessing,
                        })
                        {
                            try
                            {
                                device = new Device(
                                    adapter.Adapter,
                                    DeviceType.Hardware,
                                    this,
                                    flag,
                                    parameters);
                                break;
                            }
                            catch (Exception)
                            {
                            }
                        }
                        if (device == null)
                        {
                            continue;
                        }
                        // Device reset events come back to OnResetDevice, which finds the scene by
                        // its device.
                        device.DeviceReset += this.OnResetDevice;
                        devices.Add(device);

                        Scene scene = new Scene();
                        scene.DeviceId = adapter.Information.DeviceId;
                        scene.device = device;
                        scene.presentParams = parameters;
                        scene.clientSize = new Size(parameters.BackBufferWidth, parameters.BackBufferHeight);
                        // Each side is ceil(log2(size × 0.7)). For 1920×1080, 1344 gives 11 and
                        // 756 gives 10.
                        scene.backBufferSizeFactor = new Size(
                                (int)Math.Ceiling(Math.Log(parameters.BackBufferWidth * 0.7, 2)),
                                (int)Math.Ceiling(Math.Log(parameters.BackBufferHeight * 0.7, 2)));
                        // The scene's screen is found by matching device names. In one-view mode
                        // every scene shares the first capture. An adapter that matches no screen
                        // falls back to screen 0 and the first capture.
                        for (int i = 0; i < Screen.AllScreens.Length; i++)
                        {
                            if (GetScreenDeviceName(Screen.AllScreens[i]) == adapter.Information.DeviceName)
                            {
                                scene.screenIndex = i;
                                if (cfg.multi_display_one_view)
                                {
                                    scene.desktop = this.desktopImages[0];
                                    break;
                                }
                                else
                                {
                                    scene.desktop = this.desktopImages[i];
                                    break;
                                }
                            }
                        }
                        if (scene.desktop == null)
                        {
                            scene.desktop = this.desktopImages[0];
                            scene.screenIndex = 0;
                        }

                        this.scenes.Add(scene);
                    }
                    // With no device created on any adapter, the caller shows its failure message
                    // and stops.
                    if (this.scenes.Count == 0)
                    {
                        return false;
                    }
                    else
                    {
                        // OnResetDevice is called by hand once per device to build each scene's
                        // resources before the first frame. It runs only now because it searches
                        // the completed scenes list.
                        foreach (Device dev in devices)
                        {
                            this.OnResetDevice(dev, null);
                        }
                        // devices and scenes were filled in the same loop, so index i in the
                        // loader's texture sets matches scenes[i] in Render.
                        this.folderLoader = new FolderLoader(devices);
                        if (this.cfg.floorImageMode == FloorImageMode.FolderImages)
                        {
                            this.folderLoader.Start(cfg.floor_folder);
                        }

                        // min and max start at the origin, not at the first screen, so screens
                        // entirely to the right of or below (0,0) still produce a rectangle
                        // reaching back to (0,0).
                        Point min = new Point(0, 0); Point max = new Point(0, 0);
                        foreach (Scene scene in scenes)
                        {
                            Screen s = Screen.AllScreens[scene.screenIndex];
                            if (s.Bounds.Left < min.X) min.X = s.Bounds.Left;
                            if (s.Bounds.Right > max.X) max.X = s.Bounds.Right;
                            if (s.Bounds.Top < min.Y) min.Y = s.Bounds.Top;
                            if (s.Bounds.Bottom > max.Y) max.Y = s.Bounds.Bottom;
                        }
                        this.fullDesktopBounds = new Rectangle(min, new Size(max.X - min.X, max.Y - min.Y));

                        return true;
                    }
                }
                catch (DirectXException)
                {
                }
                return false;
            }
        }

        /// <summary>
        /// Rebuilds everything a scene holds on its device: colors, back buffer, floor, gems, cube
        /// image, ball materials and starting positions, and the filter. Any exception ends the
        /// process with code -1, and an out-of-video-memory error first shows a message box.
        /// </summary>
        public void OnResetDevice(object sender, EventArgs e)
        {
            try
            {
                Device dev = (Device)sender;
                Scene scene = null;
                // The loop has no break, so if two scenes shared a device the last one would be
                // chosen.
                foreach (Scene s in scenes)
                {
                    if (s.device == dev)
                    {
                        scene = s;
                    }
                }

                scene.checkColor0 = cfg.checkColor0.GetColor().ToArgb();
                scene.checkColor1 = cfg.checkColor1.GetColor().ToArgb();

                scene.CreateBackBuffer();

                scene.SetFloorImage(cfg);

                scene.ResetDevice(cfg.TotalGemsCount);

                // A single cube image is given as a path made absolute against the working
                // directory. Otherwise the six-image setting is passed as it is.
                if (!cfg.use_six_image)
                {
                    scene.LoadCubeImage(Path.GetFullPath(cfg.cube_image));
                }
                else
                {
                    scene.LoadCubeImage(cfg.six_image);
                }

                {
                    Random rd = new Random();
                    int ballCount = scene.GetBallCount();
                    int[] ballKind = new int[ballCount];
                    {
                        // Assigns kinds in blocks: the first ball_count[0] balls are kind 0, then
                        // kind 1, then kind 2, and any remaining balls are kind 3. Counts
                        // {2,1,0,x} with 5 balls give [0,0,1,3,3].
                        for (int i = 0; i < ballCount; i++)
                        {
                            int r = 3;
                            if (i < cfg.ball_count[0])
                                r = 0;
                            else if (i < cfg.ball_count[0] + cfg.ball_count[1])
                                r = 1;
                            else if (i < cfg.ball_count[0] + cfg.ball_count[1] + cfg.ball_count[2])
                                r = 2;

                            ballKind[i] = r;
                        }

                        // Each position swaps with a randomly chosen position anywhere in the
                        // array. A new Random on every reset gives a different arrangement after
                        // each device reset.
                        for (int i = 0; i < ballCount; i++)
                        {
                            int n = rd.Next(ballCount);
                            int tmp = ballKind[i];
                            ballKind[i] = ballKind[n];
                            ballKind[n] = tmp;
                        }
                    }


                    for (int i = 0; i < ballCount; i++)
                    {
                        BallInfo cb = this.cfg.ball_info[ballKind[i]];
                        Color color = cb.color.GetColor();
                        Color specular = cb.specular.GetColor();
                        scene.SetBall(
                            i,
                            color,
                            cb.diffuse,
                            specular,
                            cb.specular_power,
                            cb.reflect,
                            cb.refract,
                            cb.refract_index);

                        // Balls are spaced evenly on a circle of radius 25000 at height 1000, with
                        // the angle measured in 4096 steps per turn. With 7 balls, ball 1 gets cr
                        // 585, about 0.90 radians.
                        int cr = (i * 4096 / scene.GetBallCount()) & 0xfff;
                        double n = 2d * Math.PI * cr / 4096d;

                        float distance_factor = 25000.0f;
                        Vector3 pos = new Vector3(
                            (float)Math.Sin(n) * distance_factor,
                            1000,
                            (float)Math.Cos(n) * distance_factor);
                        scene.SetBallPosition(i, pos);
                    }

                    // The config stores brightness and reflection as percentages, so each is
                    // scaled to 0–1.
                    scene.repeat_count = this.cfg.repeat_count;
                    scene.bg_bright = this.cfg.bg_bright / 100.0f;
                    scene.floor_bright = this.cfg.floor_bright / 100.0f;
                    scene.floor_reflect = this.cfg.floor_reflect / 100.0f;

                    // The filter is reset only when antialiasing or bloom is enabled and the scene
                    // has created a filter.
                    if (this.cfg.antialias_enable || this.cfg.bloom_filter_enable)
                    {
                        if (scene.filter != null)
                        {
                            scene.filter.ResetDevice(dev, scene.back_frame_buffer);
                        }
                    }
                }
            }
            catch (OutOfVideoMemoryException)
            {
                MessageBox.Show("ビデオメモリが足りないため起動できませんでした。", FormMain.appTitle);
                Environment.Exit(-1);
            }
            catch (DirectXException)
            {
                Environment.Exit(-1);
            }
            catch (Exception)
            {
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Each wheel notch (Delta 120) changes the horizontal field of view by 2 degrees, within 5
        /// to 175. Scrolling away narrows it. The change also pauses auto rotation for 3 seconds.
        /// </summary>
        private void FormMain_MouseWheel(object sender, MouseEventArgs e)
        {
            if (cfg.multi_display_one_view || !cfg.desktop_camera)
            {
                if (scenes != null && scenes.Count > 0)
                {
                    float v = cfg.h_fov - 2f * e.Delta / 120;
                    v = Math.Min(Math.Max(5, v), 175);
                    cfg.h_fov = v;
                    cameraControlTick = 3000;
                }
            }
        }

        /// <summary>
        /// Hides the cursor only if this class last left it shown, so repeated calls don't stack.
        /// </summary>
        private void CursorHide()
        {
            if (isCursorShow)
            {
                Cursor.Hide();
                isCursorShow = false;
            }
        }

        /// <summary>
        /// Shows the cursor only if it was hidden through CursorHide.
        /// </summary>
        private void CursorShow()
        {
            if (isCursorShow)
                return;

            Cursor.Show();
            isCursorShow = true;
        }

        /// <summary>
        /// Runs one frame for every scene: reads input, moves the camera, updates balls, draws and
        /// presents. Scene 0 is always handled first and holds the shared camera and rotation
        /// state.
        /// </summary>
        private void Render()
        {
            // Ends the program as soon as neither the main form nor any touch window has focus.
            if (!this.Focused)
            {
                bool b = false;
                foreach (Form f in forms)
                {
                    if (f.Focused)
                        b = true;
                }
            

                if (!b)
                {
                    Application.Exit();
                    return;
                }
            }

            // Kept as uint so that tick - last_tick still gives the small positive frame time
            // after TickCount wraps.
            uint tick = (uint)Environment.TickCount;

            {
                int d_tick = 0;
                if (!first)
                {
                    d_tick = (int)(tick - last_tick);
                }
                this.fps_tick_acc += d_tick;

                // Frame time in milliseconds divided by 10000, so the intro fade takes ten
                // seconds.
                this.opening_fade += (float)d_tick / 10000;
                opening_fade = Math.Min(opening_fade, 1);

                this.fps_tick_cnt++;
                // The rate is updated once more than a second has built up. For example, 61 frames
                // in 1010 ms gives about 60.4.
                if (this.fps_tick_acc > 1000)
                {
                    this.fps = 1000f * this.fps_tick_cnt / this.fps_tick_acc;
                    this.fps_tick_acc = 0;
                    this.fps_tick_cnt = 0;
                }



                this.last_tick = tick;

                // The floor image only changes after the intro fade has finished.
                if (opening_fade == 1)
                {
                    if (cfg.floorImageMode == FloorImageMode.FolderImages)
                    {
                        // The table value times 1000 is compared with elapsed milliseconds. When
                        // the loader has nothing ready, Dequeue gives null and the floor stays as
                        // it is until the next interval.
                        uint delta = tick - this.last_image_tick;
                        if (delta > Config.UpdateIntervalFrame[(int)cfg.update_interval] * 1000)
                        {
                            this.last_image_tick = tick;

                            FolderLoader.LoadedTexture lt = this.folderLoader.Dequeue();
                            if (lt != null)
                            {
                                for (int i = 0; i < this.scenes.Count; i++)
                                {
                                    scenes[i].SetFloorTexture(lt.textures[i], lt.size, 120);
                                }
                            }
                        }
                    }
                    else if (cfg.floorImageMode == FloorImageMode.SimpleRandom)
                    {
                        foreach (Scene scene in scenes)
                        {
                            scene.ChangeFloorImage();
                        }
                    }
                }

                {
                    bool lBtn;
                    bool rBtn;
                    bool mBtn;
                    Point cp;

                    int totalDeltaX = 0;
                    int totalDeltaY = 0;
                    {

                        float totalDeltaW = 0;

                        // Touch input takes over for the whole frame whenever any window on any
                        // monitor has an active stroke.
                        bool isTouch = this.isTouch();
                        {
                            if (isTouch)
                            {
                                // During touch, the pointer position is frozen and all buttons
                                // read as up. Only stroke motion moves the camera, and control is
                                // held for 3 seconds.
                                cp = this.lastCursorPosition;
                                lBtn = rBtn = mBtn = false;

                                cameraControlTick = 3000;

                                bool pinch = false;

                                foreach (Scene scene in scenes)
                                {
                                    // Gestures are read per monitor from that monitor's window and
                                    // need at least two strokes.
                                    List<Stroke> strokes = forms[scene.screenIndex].activeStrokes;
                                    if (strokes.Count >= 2)
                                    {
                                        // Centroid of the latest points of strokes that have
                                        // already been seen once (doneCount not 0). With only one
                                        // such stroke, its point is used undivided, and with none
                                        // the centroid stays at (0,0).
                                        int centerX = 0;
                                        int centerY = 0;
                                        int centerCnt = 0;
                                        foreach (Stroke stroke in strokes)
                                        {
                                            if (stroke.doneCount != 0)
                                            {
                                                centerX += stroke[stroke.Count - 1].position.X;
                                                centerY += stroke[stroke.Count - 1].position.Y;
                                                centerCnt++;
                                            }
                                        }

                                        if (centerCnt >= 2)
                                        {
                                            centerX = centerX / centerCnt;
                                            centerY = centerY / centerCnt;
                                        }

                                        // ax and ay keep the largest x and y movement of any
                                        // stroke since it was last consumed. aw keeps the
                                        // largest-magnitude dot product of a stroke's movement
                                        // with its offset from the centroid.
                                        int ax = 0;
                                        int ay = 0;
                                        int aw = 0;

                                        foreach (Stroke stroke in strokes)
                                        {
                                            if (stroke.doneCount != 0 && stroke.Count != stroke.doneCount)
                                            {
                                                int dx = stroke[stroke.Count - 1].position.X - stroke[stroke.doneCount - 1].position.X;
                                                int dy = stroke[stroke.Count - 1].position.Y - stroke[stroke.doneCount - 1].position.Y;

                                                // A pinch is detected once an earlier stroke has
                                                // moved more than 2 pixels and a later one moves
                                                // against it. For example, ax=5 and dx=-4 give
                                                // ss=-20.
                                                if (Math.Abs(ax) > 2 || Math.Abs(ay) > 2)
                                                {
                                                    int ss = ax * dx + ay * dy;
                                                    if (ss < 0)
                                                    {
                                                        pinch = true;
                                                    }
                                                }


                                                int x = stroke[stroke.Count - 1].position.X - centerX;
                                                int y = stroke[stroke.Count - 1].position.Y - centerY;
                                                // A positive value means this finger moves away from
                                                // the centroid, which is how spreading is told apart
                                                // from squeezing.
                                                int s = x * dx + y * dy;
                                                if (Math.Abs(s) > Math.Abs(aw))
                                                {
                                                    aw = s;
                                                }

                                                if (Math.Abs(dx) > Math.Abs(ax))
                                                {
                                                    ax = dx;
                                                }
                                                if (Math.Abs(dy) > Math.Abs(ay))
                                                {
                                                    ay = dy;
                                                }
                                                stroke.doneCount = stroke.Count;
                                            }
                                        }
                                        // Parallel motion pans like a left drag. A pinch adds the
                                        // length of (ax, ay), signed by aw, to totalDeltaW, so
                                        // ax=3, ay=4 with spreading fingers adds +5.
                                        if (!pinch)
                                        {
                                            totalDeltaX += ax;
                                            totalDeltaY += ay;
                                        }
                                        else
                                        {
                                            totalDeltaW += (aw > 0 ? 1 : -1) * (float)Math.Sqrt(ax * ax + ay * ay);
                                        }
                                    }
                                    // Every stroke is marked as consumed, even when the monitor
                                    // has fewer than two, so old movement is never replayed when a
                                    // second finger arrives.
                                    foreach (Stroke stroke in strokes)
                                    {
                                        stroke.doneCount = stroke.Count;
                                    }
                                }
                                // Any pan counts as a left-button drag below, so it rotates the
                                // camera.
                                if (Math.Max(Math.Abs(totalDeltaX), Math.Abs(totalDeltaY)) > 0)
                                {
                                    lBtn = true;
                                }
                            }
                            else
                            {
                                cp = Cursor.Position;
                                // The baseline is reset on the first mouse frame after touch, so
                                // the pointer's move during the touch does not cause a jump.
                                if (this.lastIsTouch)
                                {
                                    this.lastCursorPosition = cp;
                                }

                                lBtn = (MouseButtons.Left & Control.MouseButtons) != 0;
                                rBtn = (MouseButtons.Right & Control.MouseButtons) != 0;
                                mBtn = (MouseButtons.Middle & Control.MouseButtons) != 0;
                            }
                        }

                        {
                            // All three hotspots are laid out in virtual-screen coordinates on the
                            // primary screen. On a 1920×1080 primary at the origin, QUIT spans x
                            // 1848–1911 and y 1040–1071.
                            Vector2 quitSize = new Vector2(64, 32);
                            Vector2 quitLoc = new Vector2();
                            quitLoc.X = Screen.PrimaryScreen.Bounds.Right - quitSize.X - 8;
                            quitLoc.Y = Screen.PrimaryScreen.Bounds.Bottom - quitSize.Y - 8;
                            bool inQuit = false;
                            if (cp.X >= quitLoc.X && cp.X < quitLoc.X + quitSize.X
                                    && cp.Y >= quitLoc.Y && cp.Y < quitLoc.Y + quitSize.Y)
                            {
                                inQuit = true;
                            }

                            Vector2 changeSize = new Vector2(48, 48);
                            Vector2 changeLoc = new Vector2();
                            changeLoc.X = Screen.PrimaryScreen.Bounds.Right - changeSize.X - 16;
                            changeLoc.Y = Screen.PrimaryScreen.Bounds.Top + 16 - 8;
                            bool inChange = false;
                            if (cp.X >= changeLoc.X && cp.X < changeLoc.X + changeSize.X
                                    && cp.Y >= changeLoc.Y && cp.Y < changeLoc.Y + changeSize.Y)
                            {
                                inChange = true;
                                // The left button is ignored over the rotate toggle so that
                                // clicking it doesn't also turn the camera.
                                lBtn = false;
                            }

                            Vector2 fpsSize = new Vector2(128, 32);
                            Vector2 fpsLoc = new Vector2();
                            fpsLoc.X = Screen.PrimaryScreen.Bounds.Left + 8;
                            fpsLoc.Y = Screen.PrimaryScreen.Bounds.Top + 24 - 16;
                            bool inFps = false;
                            if (cp.X >= fpsLoc.X && cp.X < fpsLoc.X + fpsSize.X
                                    && cp.Y >= fpsLoc.Y && cp.Y < fpsLoc.Y + fpsSize.Y)
                            {
                                inFps = true;
                            }

                            // A click fires only on the frame the left button goes from up to
                            // down, and only with the mouse when the desktop camera is off.
                            if (!isTouch && !cfg.desktop_camera && (this.lastMouseButtons & MouseButtons.Left) == 0
                                    && (Control.MouseButtons & MouseButtons.Left) != 0)
                            {
                                if (inQuit)
                                {
                                    Cursor.Show();
                                    Application.Exit();
                                    return;
                                }

                                if (inChange)
                                {
                                    isAutoRotate = !isAutoRotate;
                                }

                                if (inFps)
                                {
                                    this.cfg.disp_fps = !this.cfg.disp_fps;
                                }
                            }
                            this.lastIsTouch = isTouch;
                            this.lastMouseButtons = Control.MouseButtons;

                            // Only scene 0's camera is steered by input. The other scenes receive
                            // clones of it further down.
                            Camera cam0 = scenes[0].camera;


                            if (cfg.multi_display_one_view || !cfg.desktop_camera)
                            {
                                // The control window counts down by frame time and stops at 0.
                                this.cameraControlTick = Math.Max(this.cameraControlTick - d_tick, 0);
                                // Pointer movement in pixels, plus any touch pan gathered above.
                                int mdx = cp.X - this.lastCursorPosition.X;
                                int mdy = cp.Y - this.lastCursorPosition.Y;

                                mdx += totalDeltaX;
                                mdy += totalDeltaY;

                                // Time builds up only while nothing moves and no button is down.
                                // After 3 seconds of that, the cursor is hidden.
                                if (totalDeltaW == 0 && Math.Max(Math.Abs(mdx), Math.Abs(mdy)) == 0 && !lBtn && !rBtn && !mBtn)
                                {
                                    this.cursorStopTick += d_tick;
                                    if (cursorStopTick > 3000)
                                    {
                                        CursorHide();
                                    }
                                }
                                else
                                {
                                    this.cursorStopTick = 0;
                                    CursorShow();

                                    if (lBtn)
                                    {
                                        // The heading display below treats 2^32 as 360 degrees, so
                                        // one pixel across turns ry by 655360 units, about 0.055
                                        // degrees, and one pixel down turns rx twice as far. The
                                        // pitch is then kept within a fixed band.
                                        cam0.ry += mdx * 10 * 65536;
                                        cam0.rx += mdy * 20 * 65536;
                                        cam0.rx = (int)Math.Min(Math.Max(2.386093e+08f, (float)cam0.rx), 1.9088744e+09f);

                                        this.opening_fade = 1;

                                        // The queue spans up to four frames, so the release speed
                                        // is averaged over the end of the drag. For example, 40
                                        // pixels over four 16 ms frames gives rotate_speed of
                                        // about 2.86, compared with 1.0 for steady auto rotation.
                                        if (mouseInfo.Count >= 4)
                                        {
                                            mouseInfo.Dequeue();
                                        }
                                        mouseInfo.Enqueue(new MouseInfo(mdx, d_tick));

                                        mdx = 0;
                                        int totalTick = 0;
                                        foreach (MouseInfo mi in mouseInfo)
                                        {
                                            mdx += mi.mdx;
                                            totalTick += mi.tick;
                                        }

                                        // This turns the summed drag pixels over the summed
                                        // milliseconds into the same per-tick unit that the
                                        // auto-rotate step multiplies back. Releasing the button
                                        // then keeps spinning at the drag speed and decays toward
                                        // the auto value. While totalTick is 0 (a drag on the first
                                        // frame, where d_tick is 0) no time has passed to measure
                                        // a speed over, so the last speed stays.
                                        if (totalTick > 0)
                                            this.rotate_speed = mdx * 10 * 1000f * 30 / totalTick / 65536;
                                    }
                                    else if (rBtn)
                                    {
                                        // Right drag changes the field of view by 0.05 degrees per
                                        // pixel of x plus y movement, within 5 to 175. Dragging
                                        // right or down narrows it.
                                        float h_fov0 = cfg.h_fov - (mdx + mdy + totalDeltaW) * 0.05f;
                                        h_fov0 = Math.Min(Math.Max(5, h_fov0), 175);
                                        cfg.h_fov = h_fov0;
                                    }
                                    else if (mBtn)
                                    {
                                        // Each pixel of vertical middle drag moves the camera
                                        // height by 20, within ±10000.
                                        this.cameraTargetHeight += mdy * 20;
                                        this.cameraTargetHeight = Math.Min(Math.Max(-10000, cameraTargetHeight), 10000);
                                        this.opening_fade = 1;
                                    }

                                    // A pinch changes the field of view by 0.05 degrees per unit
                                    // of totalDeltaW, so spreading fingers narrow it.
                                    if (totalDeltaW != 0)
                                    {
                                        float h_fov0 = cfg.h_fov - totalDeltaW * 0.05f;
                                        h_fov0 = Math.Min(Math.Max(5, h_fov0), 175);
                                        cfg.h_fov = h_fov0;
                                    }
                                    // Any input restarts the 3-second pause of steady auto
                                    // rotation.
                                    cameraControlTick = 3000;
                                }
                            }
                            this.lastCursorPosition = cp;

                            // The other scenes are overwritten with clones every frame, so only
                            // scene 0's camera keeps state between frames.
                            for (int i = 1; i < scenes.Count; i++)
                            {
                                scenes[i].camera = scenes[0].camera.Clone();
                            }

                            #region camera
                            try
                            {
                                bool deviceNotReset = false;
                                for (int sceneIndex = 0; sceneIndex < scenes.Count; sceneIndex++)
                                {
                                    Scene scene = scenes[sceneIndex];

                                    Camera camera = scene.camera;
                                    camera.aspectRatio = (float)scene.clientSize.Width / scene.clientSize.Height;

                                    // The configured horizontal field of view in radians. Each
                                    // branch below turns it into the vertical degrees that
                                    // camera.fov holds.
                                    float fov0 = cfg.h_fov * (float)Math.PI / 180;


                                    camera.position = new Vector3(0, cameraTargetHeight, 0);

                                    // Advances only for scene 0 and only with auto rotation on.
                                    // Each millisecond adds 2^32/60000, so the upper 16 bits run
                                    // through one full cycle every minute.
                                    if (isAutoRotate && sceneIndex == 0)
                                        this.distance_cnt += (int)(d_tick * 65536.0f * 65536 / 1000 / 60);

                                    // The distance swings between 42500 and 57500 over that
                                    // one-minute cycle.
                                    camera.distance = 10000.0f +
                                        (float)(40000 + 7500 * Math.Sin(((this.distance_cnt >> 16) & 0xffff) * 2 * Math.PI / 0x10000));


                                    // Rotation by rotate_speed happens only when the user may
                                    // steer the camera, and only after the intro.
                                    if (cfg.multi_display_one_view || !cfg.desktop_camera)
                                    {
                                        if (opening_fade >= 1f)
                                        {
                                            if (cameraControlTick == 0)
                                            {
                                                if (isAutoRotate)
                                                {
                                                    if (isAutoRotate && sceneIndex == 0)
                                                    {
                                                        // The speed eases toward 0.01 / (1 - 0.99) = 1.0
                                                        // with time constant of about 100 frames, so a flung
                                                        // spin blends back into the steady auto-rotation
                                                        // instead of snapping. It steps once a frame, on the
                                                        // first scene, so every monitor turns alike. The else
                                                        // branch cannot run here because isAutoRotate is
                                                        // already true.
                                                        this.rotate_speed = 0.01f + rotate_speed * 0.99f;
                                                    }
                                                    else if (!isAutoRotate && sceneIndex == 0)
                                                    {
                                                        this.rotate_speed *= 0.95f;
                                                    }
                                                    // At speed 1.0 each millisecond adds 2^32/30000,
                                                    // which gives one full turn of ry every 30 seconds.
                                                    camera.ry += (int)(rotate_speed * d_tick * 65536.0f * 65536 / 1000 / 30);
                                                }
                                            }
                                            else if (!lBtn)
                                            {
                                                // During the 3-second window, the camera keeps
                                                // turning while no drag is held, so a released drag
                                                // coasts. With auto rotation off, the speed drops 5%
                                                // a frame, and once the window ends nothing turns
                                                // the camera.
                                                if (isAutoRotate && sceneIndex == 0)
                                                {
                                                    this.rotate_speed = 0.01f + rotate_speed * 0.99f;
                                                }
                                                else if (!isAutoRotate && sceneIndex == 0)
                                                {
                                                    this.rotate_speed *= 0.95f;
                                                }
                                                camera.ry += (int)(rotate_speed * d_tick * 65536.0f * 65536 / 1000 / 30);
                                            }
                                        }
                                    }

                                    if (cfg.multi_display_one_view)
                                    {
                                        // The two offsets measure how far this screen's center
                                        // lies from the desktop center, in half-widths and
                                        // half-heights of the screen. With two 1920×1080 screens
                                        // side by side, the left one gets mx -1, so the slide is
                                        // +1.
                                        Screen screen = Screen.AllScreens[scene.screenIndex];
                                        // In one-view mode each monitor shows its own slice of a
                                        // single virtual frustum covering fullDesktopBounds.
                                        Point desktopCenter = FormMain.GetCenterPoint(this.fullDesktopBounds);
                                        Point screenCenter = FormMain.GetCenterPoint(screen.Bounds);

                                        float desktopAspect = this.fullDesktopBounds.Width / (float)this.fullDesktopBounds.Height;
                                        float mx = (screenCenter.X - desktopCenter.X) * 2f / screen.Bounds.Width;
                                        float my = (screenCenter.Y - desktopCenter.Y) * 2f / screen.Bounds.Height;

                                        camera.slide = Matrix.Translation(-mx, my, 0);

                                        // h_fov in cfg is a horizontal angle. It is converted to
                                        // the vertical angle of the whole desktop through the
                                        // desktop aspect ratio. It is then narrowed to
                                        // this screen's height at the same eye distance, so all
                                        // monitors share one projection scale.
                                        float new_v_fov = (float)Math.Atan(Math.Tan(fov0 / 2) / desktopAspect) * 2;
                                        // Worked example: 90 degrees across a 3840×1080 desktop
                                        // gives a vertical angle of about 31.4 degrees and a
                                        // distance of about 1920 pixels. A 1080-high screen at
                                        // that distance gets the same 31.4 degrees.
                                        float distance = this.fullDesktopBounds.Height / 2f / (float)Math.Tan(new_v_fov / 2);
                                        camera.fov = (float)(2 * Math.Atan(screen.Bounds.Height / 2f / distance) * 180 / Math.PI);

                                        if (opening_fade < 1)
                                        {
                                            // op stays 0 for the first fifth of the fade and then
                                            // runs to 1. op2 eases from 1 to 0 along a cosine,
                                            // moving rx from 0x40000000, the same value as
                                            // 0.25×65536×65536 below, to cfg.pitch converted from
                                            // degrees. At fade 0.6, op2 is 0.5.
                                            float op = Math.Max(0, opening_fade - 0.2f) / 0.8f;
                                            float op2 = (float)(Math.Cos(Math.PI * op) * 0.5 + 0.5);
                                            camera.rx = (int)((cfg.pitch * 65536.0f * 65536 / 360) * (1 - op2) + (0x40000000 * op2));
                                        }
                                    }
                                    else
                                    {
                                        // The horizontal angle is turned into vertical degrees
                                        // through this screen's aspect. For example, 90 degrees at
                                        // 16:9 gives about 58.7 degrees.
                                        camera.fov = (float)(
                                            Math.Atan(Math.Tan(fov0 / 2) / camera.aspectRatio) * 2 * 180 / Math.PI
                                            );

                                        // Fixed view from the origin at an rx of a quarter turn,
                                        // with an angle that frames a half-width of 10000 at the
                                        // current distance. At distance 50000 this is about 22.6
                                        // degrees.
                                        Camera cam = new Camera();
                                        cam.ry = 0;
                                        cam.rx = (int)(0.25f * 65536 * 65536);
                                        cam.position = new Vector3(0, 0, 0);
                                        cam.fov = (float)(
                                            Math.Atan(10000f / camera.distance) * 2 * 180 / Math.PI
                                            );

                                        // The desktop camera replaces the steered camera with that
                                        // fixed view completely.
                                        if (cfg.desktop_camera)
                                        {
                                            camera.ry = cam.ry;
                                            camera.rx = cam.rx;
                                            camera.position = cam.position;
                                            camera.fov = cam.fov;
                                        }
                                        else
                                        {
                                            // The intro starts at the fixed view (op2 = 1) and
                                            // blends into the steered camera. Its extra ry step
                                            // grows with 1 - op2 to the steady auto rate, so the
                                            // turning continues smoothly when the fade ends.
                                            if (isAutoRotate && opening_fade < 1)
                                            {
                                                float op = Math.Max(0, opening_fade - 0.2f) / 0.8f;
                                                float op2 = (float)(Math.Cos(Math.PI * op) * 0.5 + 0.5);

                                                camera.position = Vector3.Lerp(camera.position, cam.position, op2);
                                                camera.fov = camera.fov * (1 - op2) + cam.fov * op2;
                                                camera.rx = (int)((cfg.pitch * 65536.0f * 65536 / 360) * (1 - op2) + (cam.rx * op2));
                                                camera.ry += (int)((1 - op2) * d_tick * 65536.0f * 65536 / 1000 / 30);
                                            }
                                        }
                                    }

                                    camera.updateProjection();


                                    // The view matrix is the inverse of the camera's own world
                                    // matrix.
                                    camera.view = Matrix.Invert(camera.get_matrix());

                                    Device dev = scene.device;

                                    // In one-view mode only scene 0 runs its update with the flag
                                    // true, and every other scene copies scene 0's balls, so all
                                    // monitors show the same balls. In other modes each scene runs
                                    // on its own.
                                    if (cfg.multi_display_one_view)
                                    {
                                        scene.Update(d_tick, sceneIndex == 0);

                                        if (sceneIndex > 0)
                                        {
                                            for (int i = 0; i < scene.GetBallCount(); i++)
                                            {
                                                scene.CopyBall(i, scenes[0].GetBall(i));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        scene.Update(d_tick, true);
                                    }

                                    // A finished flick is stored on this monitor's window, handled
                                    // once, and cleared at the end of this block.
                                    Stroke flickStroke = forms[scene.screenIndex].flickStroke;
                                    if (flickStroke != null)
                                    {
                                        Point p1 = flickStroke[flickStroke.Count - 1].position;
                                        // The motion is measured between the last point and the
                                        // stroke's point at a time 100 before it. Zero motion
                                        // counts as a tap.
                                        Point p0 = flickStroke.GetStrokePoint(flickStroke[flickStroke.Count - 1].time - 100).position;
                                        Flick flick = new Flick(p0, p1);

                                        bool isTap = flick.velocity.Length() == 0;
                                        if (isTap)
                                        {
                                            if (!cfg.desktop_camera)
                                            {
                                                // Taps reach QUIT and the rotate toggle only when
                                                // the desktop camera is off. The fps toggle below
                                                // works in every mode.
                                                if (flick.position.X >= quitLoc.X && flick.position.X < quitLoc.X + quitSize.X
                                                        && flick.position.Y >= quitLoc.Y && flick.position.Y < quitLoc.Y + quitSize.Y)
                                                {
                                                    Cursor.Show();
                                                    Application.Exit();
                                                    return;
                                                }

                                                if (flick.position.X >= changeLoc.X && flick.position.X < changeLoc.X + changeSize.X
                                                        && flick.position.Y >= changeLoc.Y && flick.position.Y < changeLoc.Y + changeSize.Y)
                                                {
                                                    isAutoRotate = !isAutoRotate;
                                                }
                                            }

                                            if (flick.position.X >= fpsLoc.X && flick.position.X < fpsLoc.X + fpsSize.X
                                                    && flick.position.Y >= fpsLoc.Y && flick.position.Y < fpsLoc.Y + fpsSize.Y)
                                            {
                                                cfg.disp_fps = !cfg.disp_fps;
                                            }
                                        }


                                        // Each ball is tested against the segment from the flick's
                                        // position along its velocity. Balls at or in front of the
                                        // near plane are skipped.
                                        int ballCount = scene.GetBallCount();
                                        for (int j = 0; j < ballCount; j++)
                                        {
                                            Vector3 worldLocation = scene.GetBallPosition(j);
                                            Vector4 scrPos = Vector3.Transform(worldLocation, camera.view * camera.projection);

                                            if (scrPos.Z > camera.nearZ)
                                            {
                                                // Dividing by W gives normalized device coordinates,
                                                // which are then scaled to window pixels with y
                                                // flipped. For example, (0,0) on a 1920×1080 window
                                                // maps to (960,540).
                                                scrPos *= 1 / scrPos.W;
                                                float x = (scrPos.X + 1) * 0.5f * forms[scene.screenIndex].Bounds.Width;
                                                float y = (1 - scrPos.Y) * 0.5f * forms[scene.screenIndex].Bounds.Height;

                                                Vector3 pos = Vector3.TransformCoordinate(worldLocation, camera.view);
                                                // The ball radius at the ball's view depth goes
                                                // through projection0 to give its on-screen radius.
                                                // The hit test then adds a 20-pixel margin.
                                                Vector4 radiusPos = Vector3.Transform(new Vector3(scene.GetBallRadius(j), 0, pos.Z), camera.projection0);
                                                radiusPos.X = radiusPos.X * (1 / radiusPos.W);
                                                float r = radiusPos.X * 0.5f * forms[scene.screenIndex].Bounds.Width;

                                                if (isHitCircleAndLine(new Vector2(x, y), r + 20, flick.position, flick.position + flick.velocity))
                                                {
                                                    if (isTap)
                                                    {
                                                        // A tap pushes the ball straight away from the
                                                        // viewer. TransformNormal applies only the rotation
                                                        // of the inverse view, so the camera position does
                                                        // not enter the push.
                                                        Vector3 v = Vector3.TransformNormal(new Vector3(0, 0, 100), Matrix.Invert(camera.view));
                                                        scene.AddBallVelocity(j, v);
                                                    }
                                                    else
                                                    {
                                                        // A flick's pixel velocity becomes a device-space
                                                        // vector, is taken back through projection0 and the
                                                        // inverse view to world space, and is scaled by 20.
                                                        Vector3 flickVec = new Vector3(flick.velocity.X / (0.5f * forms[scene.screenIndex].Bounds.Width), -flick.velocity.Y / (0.5f * forms[scene.screenIndex].Bounds.Height), 0);
                                                        Vector4 v2w = Vector3.Transform(flickVec, Matrix.Invert(camera.projection0));
                                                        v2w *= 1 / v2w.W;
                                                        Vector3 v = Vector3.TransformNormal(new Vector3(v2w.X, v2w.Y, 0), Matrix.Invert(camera.view));
                                                        scene.AddBallVelocity(j, v * 20);
                                                    }
                                                }

                                            }
                                        }

                                        forms[scene.screenIndex].flickStroke = null;
                                    }





                                    dev.BeginScene();

                                    // Shadow and cube map go to the device's current target first.
                                    // The main scene then draws into the scene's own frame buffer
                                    // with its own depth surface.
                                    scene.SetupDraw();
                                    scene.DrawShadow();
                                    scene.cull_flip = false;
                                    scene.DrawCubeMap();

                                    {
                                        Surface prevSurface = dev.GetRenderTarget(0);
                                        Surface curSurface = scene.back_frame_buffer.GetSurfaceLevel(0);
                                        dev.SetRenderTarget(0, curSurface);

                                        Surface prevDepthStencil = dev.DepthStencilSurface;
                                        dev.DepthStencilSurface = scene.back_depth_surface;

                                        // The desktop camera draws no background. The flag is set
                                        // back to true right after so it does not carry into other
                                        // modes.
                                        if (!this.cfg.multi_display_one_view && this.cfg.desktop_camera)
                                        {
                                            scene.isDrawBG = false;
                                        }

                                        scene.Draw(camera, -1);
                                        scene.isDrawBG = true;


                                        // The previous target and depth surface are restored
                                        // before the Surface objects taken above are disposed.
                                        dev.SetRenderTarget(0, prevSurface);

                                        dev.DepthStencilSurface = prevDepthStencil;
                                        prevDepthStencil.Dispose();

                                        curSurface.Dispose();
                                        prevSurface.Dispose();
                                    }

                                    // The blur and bloom filters run only when the desktop camera
                                    // is off.
                                    if (!cfg.desktop_camera)
                                    {
                                        if (cfg.antialias_enable)
                                        {
                                            scene.filter.DrawBlur(0.3764706f);
                                        }
                                        if (cfg.bloom_filter_enable)
                                        {
                                            scene.filter.DrawBloom(0f);
                                        }
                                    }

                                    // Copies the finished offscreen frame to the device's back
                                    // buffer.
                                    Filter.DrawBuffer(dev, scene.back_frame_buffer, -1);

                                    // Overlays appear only on the scene of the primary monitor.
                                    // Each text is drawn twice, in black offset by 2 pixels and
                                    // then in color, to give a shadow.
                                    if (Screen.AllScreens[scene.screenIndex].Primary)
                                    {
                                        if (this.cfg.disp_fps)
                                        {
                                            string fpsStr;
                                            Color fpsColor;
                                            setFps(this.fps, out fpsStr, out fpsColor);
                                            scene.DrawFont(10, 10, fpsStr, Color.Black, 0.5f);
                                            scene.DrawFont(8, 8, fpsStr, fpsColor, 0.5f);
                                        }


                                        //コンテンツを表示する
                                        if (cfg.multi_display_one_view || !cfg.desktop_camera)
                                        {
                                            {
                                                // Camera info is shown only during the 3 seconds
                                                // after input, and only when dispMouseInfo is set.
                                                if (cameraControlTick > 0)
                                                {
                                                    if (cfg.dispMouseInfo)
                                                    {
                                                        string str = "Mouse " + Cursor.Position;
                                                        scene.DrawFont(10, 42, str, Color.Black, 0.5f);
                                                        scene.DrawFont(8, 40, str, System.Drawing.Color.White, 0.5f);

                                                        // The rx half-turn range is mapped to signed values
                                                        // before it is converted to degrees.
                                                        int pitch = (camera.rx >> 16) & 0xffff;
                                                        if (pitch >= 0x8000)
                                                        {
                                                            pitch -= 0x10000;
                                                        }

                                                        // The upper 16 bits map to degrees. An rx of 0xC000
                                                        // in those bits becomes -0x4000 and then -90. The
                                                        // heading is left unsigned, from 0 to 359.
                                                        pitch = pitch * 360 / 65536;
                                                        int head = ((camera.ry >> 16) & 0xffff) * 360 / 65536;
                                                        string cameraInfo = "Camera {FOV=" + cfg.h_fov.ToString("f0")
                                                            + ", Head=" + head
                                                            + ", Pitch=" + pitch
                                                            + ", Height=" + cameraTargetHeight.ToString("f0")
                                                            + "}";
                                                        scene.DrawFont(10, 74, cameraInfo, Color.Black, 0.5f);
                                                        scene.DrawFont(8, 72, cameraInfo, Color.White, 0.5f);
                                                    }
                                                }


                                                {
                                                    string str = "QUIT";
                                                    // Hotspots live in virtual-screen coordinates, but
                                                    // text is drawn relative to the primary screen's
                                                    // top-left corner.
                                                    Vector2 loc = (quitLoc - new Vector2(Screen.PrimaryScreen.Bounds.Left, Screen.PrimaryScreen.Bounds.Top));
                                                    scene.DrawFont(loc.X + 2, loc.Y + 2, str, Color.Black, 0.5f);

                                                    Color fore_col = Color.LightPink;
                                                    if (inQuit)
                                                    {
                                                        // (tick << 7) & 0xffff wraps every 512 ms, so
                                                        // hovering makes the label pulse between the two
                                                        // colors twice a second.
                                                        fore_col = CMath.LerpColor(Color.DeepPink, Color.LightPink,
                                                            (float)(Math.Sin(2 * Math.PI * ((tick << 7) & 0xffff) / 0x10000) * 0.5 + 0.5));
                                                    }
                                                    scene.DrawFont(loc.X, loc.Y, str, fore_col, 0.5f);
                                                }

                                                {
                                                    // The single glyph is one of two byte codes, chosen
                                                    // by isAutoRotate.
                                                    byte[] rotateIcon = new byte[] { (byte)(isAutoRotate ? 0x80 : 0x81) };
                                                    Vector2 loc = ((changeLoc + new Vector2(8, -8))
                                                        - new Vector2(Screen.PrimaryScreen.Bounds.Left, Screen.PrimaryScreen.Bounds.Top));
                                                    scene.DrawFont(loc.X + 2, loc.Y + 2, rotateIcon, Color.Black, 1.0f);

                                                    Color fore_col = Color.FromArgb(192, 255, 128);
                                                    if (inChange)
                                                    {
                                                        fore_col = CMath.LerpColor(Color.FromArgb(96, 192, 64), fore_col,
                                                            (float)(Math.Sin(2 * Math.PI * ((tick << 7) & 0xffff) / 0x10000) * 0.5 + 0.5));
                                                    }
                                                    scene.DrawFont(loc.X, loc.Y, rotateIcon, fore_col, 1.0f);
                                                }
                                            }
                                        }
                                    }


                                    dev.EndScene();

                                    //画面に反映させる
                                    try
                                    {
                                        // A lost device is retried a frame later after a 10 ms
                                        // pause. A device that reports DeviceNotReset is reset on
                                        // the spot only on the first such frame. After that, the
                                        // group reset below handles it.
                                        dev.Present();
                                    }
                                    catch (DeviceLostException)
                                    {
                                        int hr;
                                        if (!dev.CheckCooperativeLevel(out hr))
                                        {
                                            if (hr == (int)ResultCode.DeviceLost)
                                            {
                                                System.Threading.Thread.Sleep(10);
                                            }
                                            else if (hr == (int)ResultCode.DeviceNotReset)
                                            {
                                                this.resetDeviceIndex = sceneIndex;
                                                if (deviceNotResetCount == 0)
                                                {
                                                    dev.Reset(new PresentParameters[]{ scene.presentParams });
                                                }
                                                deviceNotReset = true;
                                            }
                                        }
                                    }
                                }

                                if (deviceNotReset)
                                {
                                    if (deviceNotResetCount > 0)
                                    {
                                        // resetOrder starts as 0, 1, …, n-1.
                                        int[] resetOrder = new int[scenes.Count];
                                        for (int i = 0; i < scenes.Count; i++)
                                        {
                                            resetOrder[i] = i;
                                        }
                                        if (deviceNotResetCount == 1)
                                        {
                                        }
                                        else if (deviceNotResetCount == 2)
                                        {
                                            for (int i = 0; i < scenes.Count; i++)
                                            {
                                                resetOrder[i] = scenes.Count - 1 - i;
                                            }
                                        }
                                        else if (deviceNotResetCount >= 3)
                                        {
                                            // Each position swaps with a random position, so
                                            // repeated failures try different orders.
                                            Random rnd = new Random();
                                            for (int i = 0; i < scenes.Count; i++)
                                            {
                                                int index = rnd.Next(scenes.Count);
                                                {
                                                    int tmp = resetOrder[i];
                                                    resetOrder[i] = resetOrder[index];
                                                    resetOrder[index] = tmp;
                                                }
                                            }
                                        }

                                        for (int i = 0; i < scenes.Count; i++)
                                        {
                                            // Every scene whose adapter shares a DeviceId with the
                                            // scene that reported the lost device is reset here.
                                            // resetOrder only changes the order: identity on the second
                                            // failed frame, reversed on the third, shuffled from
                                            // the fourth on. Trying several orders matters when
                                            // more than one device on the same card has to be
                                            // reset before any of them recovers.
                                            if (scenes[resetDeviceIndex].DeviceId == scenes[resetOrder[i]].DeviceId)
                                            {
                                                scenes[resetOrder[i]].device.Reset(new PresentParameters[] { scenes[resetOrder[i]].presentParams });
                                            }
                                        }
                                    }
                                    // This counter is never cleared, so once any
                                    // device has needed a reset, later losses go straight to the
                                    // reordering logic.
                                    deviceNotResetCount++;
                                }

                                {
                                    // Any window left partly transparent is made fully opaque once
                                    // a frame has been drawn.
                                    foreach (Form f in forms)
                                    {
                                        if (f.Opacity < 1)
                                        {
                                            f.Opacity = 1;
                                        }
                                    }
                                }
                            }
                            catch (DirectXException ex)
                            {
                                // A Direct3D error anywhere in the frame ends the process, using
                                // that error's code as the exit code.
                                Environment.Exit(ex.ErrorCode);
                            }
                            #endregion
                            // Cleared only after a full frame, so d_tick measures real time from
                            // the second frame on.
                            first = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws this monitor's active touch strokes: a count label, then each stroke as a band 8
        /// pixels wide with pointed ends, colored by the parity of stroke.Id.
        /// </summary>
        private void DrawStrokes(Scene scene)
        {
            List<CustomVertex.PositionColored> triangles = new List<CustomVertex.PositionColored>();
            Color[] colors = new Color[] { Color.Red, Color.Blue };
            float h = 110;


            scene.DrawFont(0, h, "strokes:" + forms[scene.screenIndex].activeStrokes.Count.ToString(), Color.White, 0.5f);
            foreach (Stroke stroke in forms[scene.screenIndex].activeStrokes)
            {
                h += 30;
                scene.DrawFont(20, h, stroke.Count.ToString(), colors[stroke.Id & 1], 0.5f);


                // Keeps the red, green and blue of the stroke color and sets alpha to 0x20, so
                // overlapping bands add up slowly.
                int color = 0x20000000 | (colors[stroke.Id & 1].ToArgb() & 0xffffff);
                for (int i = 1; i < stroke.Count; i++)
                {
                    StrokePoint a = stroke[i - 1];
                    StrokePoint b = stroke[i];

                    Vector3 v0 = new Vector3(a.position.X, a.position.Y, 0);
                    Vector3 v3 = new Vector3(b.position.X, b.position.Y, 0);

                    // v is the segment direction, 4 pixels long, and n is v turned a quarter turn.
                    // ±n gives the band's half-width, and ±v extends the end caps.
                    Vector3 v = Vector3.Normalize(v3 - v0) * 4;
                    Vector3 n = new Vector3(v.Y, -v.X, 0);

                    triangles.Add(new CustomVertex.PositionColored(v0 - n, color));
                    triangles.Add(new CustomVertex.PositionColored(v0 + n, color));
                    triangles.Add(new CustomVertex.PositionColored(v3 - n, color));
                    triangles.Add(new CustomVertex.PositionColored(v3 - n, color));
                    triangles.Add(new CustomVertex.PositionColored(v0 + n, color));
                    triangles.Add(new CustomVertex.PositionColored(v3 + n, color));

                    triangles.Add(new CustomVertex.PositionColored(v0 - n, color));
                    triangles.Add(new CustomVertex.PositionColored(v0 - v, color));
                    triangles.Add(new CustomVertex.PositionColored(v0 + n, color));
                    triangles.Add(new CustomVertex.PositionColored(v3 - n, color));
                    triangles.Add(new CustomVertex.PositionColored(v3 + n, color));
                    triangles.Add(new CustomVertex.PositionColored(v3 + v, color));
                }
            }
            scene.DrawTriangles(triangles.ToArray());
        }

        /// <summary>
        /// Solves |q0 + t·dv|² = r² for t and hits when a root lies in [0,1] or the segment lies
        /// entirely inside the circle. For center (0,0), r 5 and a segment from (-10,0) to (10,0),
        /// the roots are 0.25 and 0.75.
        /// </summary>
        bool isHitCircleAndLine(Vector2 center, float radius, Vector2 v0, Vector2 v1)
        {
            Vector2 dv = v1 - v0;
            Vector2 q0 = v0 - center;
            float a = dv.X * dv.X + dv.Y * dv.Y;
            float c = q0.X * q0.X + q0.Y * q0.Y - radius * radius;
            // A zero-length segment becomes a plain point-in-circle test.
            if (a == 0)
            {
                return c <= 0;
            }

            float b = 2 * (q0.X * dv.X + q0.Y * dv.Y);
            float d = b * b - 4 * a * c;
            if (d < 0)
            {
                return false;
            }
            d = (float)Math.Sqrt(d);
            float x = 1f / (2 * a);
            float t0 = (-b - d) * x;
            float t1 = (-b + d) * x;
            return (t0 >= 0 && t0 <= 1) || (t1 >= 0 && t1 <= 1) || (t0 < 0 && t1 > 1);
        }

        

        /// <summary>
        /// True when any touch window, on any monitor, has at least one active stroke.
        /// </summary>
        public bool isTouch()
        {
            foreach(TouchForm touchForm in this.forms)
            {
                if(touchForm.activeStrokes.Count>0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Formats the rate with one decimal and colors it by band: below 5 red, below 14 orange,
        /// below 29 yellow, below 59 yellow-green, otherwise green. For example, 30 falls in the
        /// yellow-green band.
        /// </summary>
        public static void setFps(float fps, out string fpsStr, out Color fpsColor)
        {
            fpsStr = "FPS " + fps.ToString("f1");
            if (fps < 5)
            {
                fpsColor = Color.FromArgb(255, 0, 0);
            }
            else if (fps < 14)
            {
                fpsColor = Color.FromArgb(255, 128, 0);
            }
            else if (fps < 29)
            {
                fpsColor = Color.FromArgb(255, 255, 0);
            }
            else if (fps < 59)
            {
                fpsColor = Color.FromArgb(128, 255, 0);
            }
            else
            {
                fpsColor = Color.FromArgb(0, 255, 0);
            }
        }


        /// <summary>
        /// Any key except Ctrl or Alt ends the program, with the cursor shown first. The same
        /// handler runs for the main form and every touch window.
        /// </summary>
        private void FormMain_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ControlKey) return;
            if (e.KeyCode == Keys.Menu) return;
            if (e.KeyCode == Keys.None) return;
            Cursor.Show();
            Application.Exit();
        }

        private void FormMain_Load(object sender, EventArgs e)
        {

        }

        private void FormMain_Deactivate(object sender, EventArgs e)
        {

        }

    }
}
