using System;
using System.Drawing;
using System.Windows.Forms;
using DorraRia.MyWebAssembly;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// One response drawn on the canvas: three CtlLine segments running from the from-node's out
	/// port to the to-node's in port, and an arrow head from frmMain.imgLine at the target. Its ID
	/// is also its response's id.
	/// </summary>
	public class Line
	{
		public delegate void LineClick(object sender, EventArgs e, string ID);
		public delegate void removeResponse(string ID);
		public delegate void editResponse(string ID);
		public event LineClick Click;
		public event removeResponse Remove;
		public event editResponse Edit;

		/// <summary>
		/// Thickness of a segment in pixels, and the distance a self-loop runs out to the right.
		/// </summary>
		private const int Thickness = 3;
		private const int LoopOut = 20;
		/// <summary>
		/// imgLine indices of the arrow heads: 0 down, 1 up, 2 right, 4 left ("left.bmp").
		/// </summary>
		private const int ArrowDown = 0;
		private const int ArrowUp = 1;
		private const int ArrowRight = 2;
		private const int ArrowLeft = 4;

		private Response _response;
		private Panel panel;
		private CtlLine[] segments = new CtlLine[3];
		private PictureBox arrow;
		private int arrowDir = -1;
		/// <summary>
		/// The nodes whose OutLines and InLines hold this ID, so an edit that changes an end can
		/// move it.
		/// </summary>
		private string fromNode = "";
		private string toNode = "";

		public Line(Response response, Panel panel)
		{
			this._response = response;
			this.panel = panel;
		}

		public string ID
		{
			get { return _response.id; }
			set { _response.id = value; }
		}

		/// <summary>
		/// A response set here keeps this line's ID.
		/// </summary>
		public Response response
		{
			get { return _response; }
			set { value.id = _response.id; _response = value; }
		}

		public string RspTxt
		{
			get { return _response.ResponseText; }
		}

		/// <summary>
		/// Adds the segments and the arrow head to the panel, behind the nodes, and lays them out.
		/// </summary>
		public void draw(Panel panel)
		{
			this.panel = panel;
			for (int i = 0; i < segments.Length; i++)
			{
				segments[i] = new CtlLine();
				segments[i].Click += new EventHandler(Segment_Click);
				segments[i].Edit += new CtlLine.editResponse(Segment_Edit);
				segments[i].Remove += new CtlLine.removeResponse(RemoveLine);
				panel.Controls.Add(segments[i]);
				segments[i].SendToBack();
			}
			arrow = new PictureBox();
			arrow.Click += new EventHandler(Segment_Click);
			panel.Controls.Add(arrow);
			resetColor();
			reset();
		}

		/// <summary>
		/// Moves the ID to the nodes the response now names, then lays the segments out again.
		/// Called when the response was edited or one of its nodes moved or was minimised.
		/// </summary>
		public void reset()
		{
			if (fromNode != _response.FromNode)
			{
				CtlNode old = DataSource.GetNode(fromNode);
				if (old != null)
					old.OutLines.Remove(ID);
				fromNode = _response.FromNode;
			}
			if (toNode != _response.ToNode)
			{
				CtlNode old = DataSource.GetNode(toNode);
				if (old != null)
					old.InLines.Remove(ID);
				toNode = _response.ToNode;
			}
			CtlNode from = DataSource.GetNode(fromNode);
			CtlNode to = DataSource.GetNode(toNode);
			if (from == null || to == null)
				return;
			if (!from.OutLines.Contains(ID))
				from.OutLines.Add(ID);
			if (!to.InLines.Contains(ID))
				to.InLines.Add(ID);
			if (arrow == null)
				return;

			Point p1, p2;
			int dir;
			bool vertical;
			int mid;
			Rectangle a = from.Bounds;
			Rectangle b = to.Bounds;
			// A node below is entered from the top, one above from the bottom, one beside from the
			// near side; a self-loop runs out to the right and comes back into the same side.
			if (from == to)
			{
				p1 = from.OutRightPort; p2 = from.InRightPort; vertical = false; mid = p1.X + LoopOut; dir = ArrowLeft;
			}
			else if (b.Top > a.Bottom)
			{
				p1 = from.OutDownPort; p2 = to.InUpPort; vertical = true; mid = (p1.Y + p2.Y) / 2; dir = ArrowDown;
			}
			else if (b.Bottom < a.Top)
			{
				p1 = from.OutUpPort; p2 = to.InDownPort; vertical = true; mid = (p1.Y + p2.Y) / 2; dir = ArrowUp;
			}
			else if (b.Left >= a.Left)
			{
				p1 = from.OutRightPort; p2 = to.InLeftPort; vertical = false; mid = (p1.X + p2.X) / 2; dir = ArrowRight;
			}
			else
			{
				p1 = from.OutLeftPort; p2 = to.InRightPort; vertical = false; mid = (p1.X + p2.X) / 2; dir = ArrowLeft;
			}

			frmMain main = panel.FindForm() as frmMain;
			if (main != null && arrowDir != dir)
			{
				arrow.Image = main.imgLine.Images[dir];
				arrow.Size = arrow.Image.Size;
				arrowDir = dir;
			}
			Size s = arrow.Size;
			// The arrow's tip touches the in port, and the last segment ends at the arrow.
			switch (dir)
			{
				case ArrowDown: arrow.Location = new Point(p2.X - s.Width / 2, p2.Y - s.Height); p2.Y -= s.Height; break;
				case ArrowUp: arrow.Location = new Point(p2.X - s.Width / 2, p2.Y); p2.Y += s.Height; break;
				case ArrowRight: arrow.Location = new Point(p2.X - s.Width, p2.Y - s.Height / 2); p2.X -= s.Width; break;
				default: arrow.Location = new Point(p2.X, p2.Y - s.Height / 2); p2.X += s.Width; break;
			}

			Point c1 = vertical ? new Point(p1.X, mid) : new Point(mid, p1.Y);
			Point c2 = vertical ? new Point(p2.X, mid) : new Point(mid, p2.Y);
			SetSegment(segments[0], p1, c1);
			SetSegment(segments[1], c1, c2);
			SetSegment(segments[2], c2, p2);
		}

		private void SetSegment(CtlLine segment, Point p1, Point p2)
		{
			segment.Bounds = new Rectangle(Math.Min(p1.X, p2.X) - Thickness / 2, Math.Min(p1.Y, p2.Y) - Thickness / 2,
				Math.Abs(p2.X - p1.X) + Thickness, Math.Abs(p2.Y - p1.Y) + Thickness);
		}

		/// <summary>
		/// Only the response's end that belongs to the renamed node changes; the node keeps the ID
		/// in its list.
		/// </summary>
		public void RenameNode(string newName, bool isFromEnd)
		{
			if (isFromEnd)
			{
				_response.FromNode = newName;
				fromNode = newName;
			}
			else
			{
				_response.ToNode = newName;
				toNode = newName;
			}
		}

		/// <summary>
		/// Takes the line off the panel and out of both nodes' lists, then raises Remove so the
		/// owner drops it from DataSource.
		/// </summary>
		public void RemoveLine()
		{
			for (int i = 0; i < segments.Length; i++)
			{
				if (segments[i] != null)
					panel.Controls.Remove(segments[i]);
			}
			if (arrow != null)
				panel.Controls.Remove(arrow);
			CtlNode n = DataSource.GetNode(fromNode);
			if (n != null)
				n.OutLines.Remove(ID);
			n = DataSource.GetNode(toNode);
			if (n != null)
				n.InLines.Remove(ID);
			if (Remove != null)
				Remove(ID);
		}

		private void Segment_Click(object sender, EventArgs e)
		{
			// Raised before the colour is set, so the owner's reset of the previously selected
			// line cannot undo it when this line is clicked again.
			if (Click != null)
				Click(sender, e, ID);
			setColor();
		}

		private void Segment_Edit()
		{
			if (Edit != null)
				Edit(ID);
		}

		private void SetSegmentColor(Color color)
		{
			for (int i = 0; i < segments.Length; i++)
			{
				if (segments[i] != null)
					segments[i].BackColor = color;
			}
		}

		public void setColor()
		{
			SetSegmentColor(Color.Yellow);
		}

		public void setDebugColor()
		{
			SetSegmentColor(Color.Red);
		}

		public void resetColor()
		{
			SetSegmentColor(Color.Black);
		}
	}
}
