/*
 * Builds a settings-dialog panel for one gem material: labelled colour boxes and track bars
 * stacked down the control. Each row comes from a helper that puts a label at x 8 and the widget
 * beside it. Double-clicking either colour box opens one shared colour dialog, preset to that
 * box's colour, and the choice is stored in the box's BackColor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRATATIA
{
	/// <summary>
	/// One gem's material on a tab of the settings dialog: the two colour boxes (double-click to
	/// pick) and the track bars that FormOptions reads and sets.
	/// </summary>
	public class GemControl : UserControl {
		public PictureBox pictureBoxMaterialColor;
		public PictureBox pictureBoxSpecular;
		public TrackBar trackBarDiffuse;
		public TrackBar trackBarSpecularPower;
		public TrackBar trackBarReflect;
		public TrackBar trackBarRefract;
		public TrackBar trackBarRefractIndex;
		private ColorDialog colorDialog1;

		public GemControl() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.colorDialog1 = new ColorDialog();
			this.colorDialog1.FullOpen = true;
			this.pictureBoxMaterialColor = AddColorBox( "色", 8 );
			this.pictureBoxSpecular = AddColorBox( "スペキュラ色", 36 );
			this.trackBarDiffuse = AddTrackBar( "拡散", 64, 0, 100 );
			this.trackBarSpecularPower = AddTrackBar( "スペキュラ強度", 96, 1, 100 );
			this.trackBarReflect = AddTrackBar( "反射", 128, 0, 100 );
			this.trackBarRefract = AddTrackBar( "屈折", 160, 0, 100 );
			this.trackBarRefractIndex = AddTrackBar( "屈折率", 192, 10, 30 );
			this.Name = "GemControl";
			this.Size = new Size( 240, 224 );
		}

		private void AddLabel( string text, int y ) {
			Label label = new Label();
			label.Location = new Point( 8, y + 4 );
			label.Size = new Size( 88, 16 );
			label.Text = text;
			this.Controls.Add( label );
		}

		private PictureBox AddColorBox( string text, int y ) {
			AddLabel( text, y );
			PictureBox box = new PictureBox();
			box.BorderStyle = BorderStyle.FixedSingle;
			box.Location = new Point( 104, y );
			box.Size = new Size( 48, 24 );
			box.DoubleClick += new EventHandler( this.pictureBoxColor_DoubleClick );
			this.Controls.Add( box );
			return box;
		}

		private TrackBar AddTrackBar( string text, int y, int min, int max ) {
			AddLabel( text, y );
			TrackBar bar = new TrackBar();
			// AutoSize off lets the 28 px height take effect; with it on, the track bar picks its
			// own height.
			bar.AutoSize = false;
			bar.Location = new Point( 96, y );
			bar.Size = new Size( 136, 28 );
			bar.Minimum = min;
			bar.Maximum = max;
			bar.TickStyle = TickStyle.None;
			this.Controls.Add( bar );
			return bar;
		}

		private void pictureBoxColor_DoubleClick( object sender, EventArgs e ) {
			PictureBox box = (PictureBox)sender;
			colorDialog1.Color = box.BackColor;
			// Cancelling leaves the box's colour unchanged.
			if ( colorDialog1.ShowDialog() == DialogResult.OK ) {
				box.BackColor = colorDialog1.Color;
			}
		}
	}
}
