using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace DorraRia.BotStudio
{
	/// <summary>
	/// Measures and draws owner-drawn menu items with an image from ImageList beside their text.
	/// </summary>
	public class MenuImage : System.ComponentModel.Component
	{
		/// <summary>
		/// Width of the image column; the text starts after it.
		/// </summary>
		private const int ImageWidth = 22;
		private System.Windows.Forms.ImageList imageList;
		private Hashtable menuImages = new Hashtable();

		public MenuImage(IContainer container)
		{
			container.Add(this);
		}

		public System.Windows.Forms.ImageList ImageList
		{
			get { return imageList; }
			set { imageList = value; }
		}

		/// <summary>
		/// index is the item's image index in ImageList, as a string.
		/// </summary>
		public void SetMenuImage(MenuItem menuItem, string index)
		{
			menuImages[menuItem] = int.Parse(index);
			menuItem.OwnerDraw = true;
			menuItem.MeasureItem += new MeasureItemEventHandler(MenuItem_MeasureItem);
			menuItem.DrawItem += new DrawItemEventHandler(MenuItem_DrawItem);
		}

		private void MenuItem_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			SizeF size = e.Graphics.MeasureString(menuItem.Text, SystemInformation.MenuFont);
			e.ItemWidth = ImageWidth + (int)size.Width + 16;
			e.ItemHeight = Math.Max(20, (int)size.Height + 4);
		}

		private void MenuItem_DrawItem(object sender, DrawItemEventArgs e)
		{
			MenuItem menuItem = (MenuItem)sender;
			bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
			e.Graphics.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Menu, e.Bounds);
			if (imageList != null)
			{
				int index = (int)menuImages[menuItem];
				if (index < imageList.Images.Count)
					imageList.Draw(e.Graphics, e.Bounds.Left + 3, e.Bounds.Top + (e.Bounds.Height - imageList.ImageSize.Height) / 2, index);
			}
			Brush textBrush = !menuItem.Enabled ? SystemBrushes.GrayText : (selected ? SystemBrushes.HighlightText : SystemBrushes.MenuText);
			using (StringFormat format = new StringFormat())
			{
				format.HotkeyPrefix = HotkeyPrefix.Show;
				format.LineAlignment = StringAlignment.Center;
				RectangleF textBounds = new RectangleF(e.Bounds.Left + ImageWidth + 2, e.Bounds.Top, e.Bounds.Width - ImageWidth - 2, e.Bounds.Height);
				e.Graphics.DrawString(menuItem.Text, SystemInformation.MenuFont, textBrush, textBounds, format);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				menuImages.Clear();
			}
			base.Dispose( disposing );
		}
	}
}
