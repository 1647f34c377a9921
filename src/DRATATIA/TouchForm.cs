/*
 * Records touches as strokes: a touch-down starts a Stroke tagged with the touch id in
 * activeStrokes, each move appends a timed StrokePoint to the stroke with that id, and touch-up
 * removes it. A stroke whose touch was alone on the surface from its touch-down to its touch-up is
 * left in flickStroke. GetStrokePoint samples a stroke at any time, and Flick turns two points
 * into a start and a displacement.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.DirectX;

namespace DRATATIA
{
	// １タッチデータ
	public class StrokePoint
	{
		public Point position;
		public int time;

		public StrokePoint( int x, int y, int time )
		{
			position = new Point( x, y );
			this.time = time;
		}
	}

	// 一点の軌跡データ
	public class Stroke : List<StrokePoint>	// ＋α
	{
		public int Id;						// タッチ終了処理を識別するため暫定的↑っす
		public int doneCount;				// 処理を完了させたストローク(ここまでは処理済みとする)

		/// <summary>
		/// Expects points in ascending time. An exact match returns the stored point, a time before
		/// the first or after the last returns that end point, an empty stroke gives null, and a
		/// time in between gives a new interpolated point.
		/// </summary>
		public StrokePoint GetStrokePoint( int time )
		{
			if ( Count == 0 ) return null;
			for ( int i = 0; i < Count; i++ ) {
				StrokePoint sp = this[i];
				if ( sp.time == time ) return sp;
				if ( sp.time > time ) {
					if ( i == 0 ) return sp;
					else {
						StrokePoint sp0 = this[i - 1];
						int e = sp.time - sp0.time;
						// Between (0,0) at t=100 and (10,20) at t=200, time 150 gives (5,10);
						// integer division truncates, and e stays above zero because sp0.time is
						// below time here.
						int px = ((sp0.position.X * (sp.time - time)) + (sp.position.X * (time - sp0.time))) / e;
						int py = ((sp0.position.Y * (sp.time - time)) + (sp.position.Y * (time - sp0.time))) / e;
						return new StrokePoint( px, py, time );
					}
				}
			}
			return this[Count - 1];
		}
	}

	// フリック
	public class Flick
	{
		public Vector2 position;
		public Vector2 velocity;

		public Flick( Point start, Point end )
		{
			position = new Vector2( start.X, start.Y );
			// A displacement in pixels, not a rate: start (10,10) and end (40,30) give (30,20).
			velocity = new Vector2( end.X - start.X, end.Y - start.Y );
		}
	}

	public class TouchForm : WMTouchForm
	{
		public Stroke flickStroke;
		public List<Stroke> activeStrokes = new List<Stroke>();
		/// <summary>
		/// Id of the only touch on the surface, or -1 once a second touch has begun.
		/// </summary>
		int oneTouchId = -1;

		public TouchForm()
		{
			Touchdown += new EventHandler<WMTouchEventArgs>(OnTouchDownHandler);
			Touchup += new EventHandler<WMTouchEventArgs>(OnTouchUpHandler);
			TouchMove += new EventHandler<WMTouchEventArgs>(OnTouchMoveHandler);
		}

		private void OnTouchDownHandler(object sender, WMTouchForm.WMTouchEventArgs e)
		{
			Stroke stroke = new Stroke();
			stroke.Id = e.Id;
			stroke.doneCount = 0;
			activeStrokes.Add( stroke );

			if ( activeStrokes.Count == 1 ) {
				oneTouchId = e.Id;
			} else {
				oneTouchId = -1;
			}
		}

		private void OnTouchUpHandler(object sender, WMTouchForm.WMTouchEventArgs e)
		{
			foreach ( Stroke s in activeStrokes ) {
				if ( s.Id == e.Id ) {
					// The break right after Remove is needed, because the foreach would throw on
					// its next step over the changed list.
					activeStrokes.Remove( s );
					if ( s.Id == oneTouchId ) {
						flickStroke = s;
					}
					break;
				}

			}
		}

		private void OnTouchMoveHandler(object sender, WMTouchForm.WMTouchEventArgs e)
		{
			Stroke activeStroke = null;
			foreach ( Stroke s in activeStrokes  ) {
				if ( s.Id == e.Id ) {
					activeStroke = s;
					break;
				}
			}

			activeStroke.Add( new StrokePoint(e.LocationX, e.LocationY, e.Time) );
		}
	}
}
