// Stand-in for MRG.Controls.UI.LoadingCircle (outside code, not served):
// a control drawing a ring of spokes whose brightest spoke turns every RotationSpeed ms while Active.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MRG.Controls.UI
{
	public class LoadingCircle : Control
	{
		/// <summary>
		/// Only IE7 exists in this stub, and the StylePreset setter applies the same spoke settings
		/// whatever the value. The library also offers MacOSX, Firefox and Custom presets.
		/// </summary>
		public enum StylePresets { IE7 }

		private readonly Timer _timer = new Timer();
		private int _position;

		public LoadingCircle()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
			_timer.Tick += delegate { _position = (_position + 1) % Math.Max(NumberSpoke, 1); Invalidate(); };
			Color = Color.DarkGray;
			StylePreset = StylePresets.IE7;
		}

		public Color Color { get; set; }
		public int NumberSpoke { get; set; }
		public int SpokeThickness { get; set; }
		public int InnerCircleRadius { get; set; }
		public int OuterCircleRadius { get; set; }
		public int RotationSpeed { get { return _timer.Interval; } set { _timer.Interval = value; } }
		public bool Active { get { return _timer.Enabled; } set { _timer.Enabled = value; Invalidate(); } }

		private StylePresets _stylePreset;
		public StylePresets StylePreset
		{
			get { return _stylePreset; }
			set
			{
				_stylePreset = value;
				NumberSpoke = 24; SpokeThickness = 4; InnerCircleRadius = 8; OuterCircleRadius = 9; RotationSpeed = 100;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			float cx = Width / 2f, cy = Height / 2f;
			for (int i = 0; i < NumberSpoke; i++)
			{
				double angle = 2 * Math.PI * ((_position + i) % NumberSpoke) / NumberSpoke;
				int alpha = Active ? 255 * (i + 1) / NumberSpoke : 80;
				using (Pen pen = new Pen(Color.FromArgb(alpha, Color), SpokeThickness) { StartCap = LineCap.Round, EndCap = LineCap.Round })
					e.Graphics.DrawLine(pen, cx + (float)(InnerCircleRadius * Math.Cos(angle)), cy + (float)(InnerCircleRadius * Math.Sin(angle)),
						cx + (float)(OuterCircleRadius * Math.Cos(angle)), cy + (float)(OuterCircleRadius * Math.Sin(angle)));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
