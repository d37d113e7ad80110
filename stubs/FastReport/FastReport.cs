// Stand-in for FastReport (Report, Base, TextObject, ObjectCollection, Preview.PreviewControl): loads the .frx XML into objects and draws its text objects.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using FastReport.Preview;

namespace FastReport
{
	public class ObjectCollection : List<Base> { }

	// A report object; every .frx element but the data Dictionary becomes one, its attributes set the properties of the same name.
	public class Base
	{
		public string Name { get; set; }
		public float Left { get; set; }
		public float Top { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }
		public ObjectCollection ChildObjects { get; } = new ObjectCollection();

		internal static Base FromXml(XElement e)
		{
			var o = (Base)Activator.CreateInstance(Type.GetType("FastReport." + e.Name.LocalName) ?? typeof(Base));
			foreach (var a in e.Attributes())
			{
				var p = o.GetType().GetProperty(a.Name.LocalName);
				if (p != null && p.CanWrite)
					p.SetValue(o, TypeDescriptor.GetConverter(p.PropertyType).ConvertFromInvariantString(a.Value));
			}
			o.ChildObjects.AddRange(e.Elements().Where(c => c.Name != "Dictionary").Select(FromXml));
			return o;
		}
	}

	public class TextObject : Base
	{
		public string Text { get; set; }
		public Font Font { get; set; }
		public bool AllowExpressions { get; set; } = true;
	}

	public class Report : Base
	{
		public PreviewControl Preview { get; set; }

		public string ReportResourceString
		{
			set { LoadXml(XDocument.Parse(value.TrimStart('\uFEFF'))); }
		}

		public void Load(string fileName) { LoadXml(XDocument.Load(fileName)); }

		void LoadXml(XDocument doc)
		{
			ChildObjects.Clear();
			ChildObjects.AddRange(FromXml(doc.Root).ChildObjects);
		}

		// Shows the report in Preview.
		public void Show()
		{
			Preview.Report = this;
			Preview.Invalidate();
		}
	}
}

namespace FastReport.Preview
{
	public class PreviewControl : UserControl
	{
		internal Report Report;

		public PreviewControl() { BackColor = Color.Gray; DoubleBuffered = true; }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (Report == null) return;
			e.Graphics.FillRectangle(Brushes.White, 10, 10, ClientSize.Width - 20, ClientSize.Height - 20);
			Draw(e.Graphics, Report.ChildObjects, 10, 10);
		}

		// Objects are placed relative to their parent (page, band).
		void Draw(Graphics g, ObjectCollection objects, float x, float y)
		{
			foreach (var o in objects)
			{
				var t = o as TextObject;
				if (t != null)
					g.DrawString(t.Text, t.Font ?? Font, Brushes.Black, new RectangleF(x + o.Left, y + o.Top, o.Width, o.Height));
				Draw(g, o.ChildObjects, x + o.Left, y + o.Top);
			}
		}
	}
}
