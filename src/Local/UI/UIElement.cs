/*
 * Base for UI elements: it holds visibility, size, margin, a name and a position relative to the
 * parent, and works out an absolute screen position during layout. Subclasses override UpdateSize,
 * UpdateLayout and Render(UIDisplayList). The Render(renderer) entry point collects draw work into
 * a display list and then draws it. IsInside hit-tests against the last layout.
 */
using Local.Renderer;

namespace Local.UI
{
	public class UIElement
	{
		/// <summary>
		/// A static false flag, so the layout trace in UpdateLayout stays off.
		/// </summary>
		internal static readonly bool EnableLogging = false;
		
		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public bool Visible { get; set; }
		public int RelativeX { get; set; }
		public int RelativeY { get; set; }
		public int AbsoluteX { get; protected set; }
		public int AbsoluteY { get; protected set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public int Margin { get; set; }
		public string Name { get; set; }

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		protected UIElement()
		{
			Visible = true;
			Margin = 5;
			Name = string.Empty;
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public void Render(LoRendererInterface renderer)
		{
			// A fresh display list is made for each call. The element's overrides add to it, and
			// it is drawn once at the end.
			UIDisplayList displayList = new UIDisplayList(renderer);
			Render(displayList);
			displayList.Render();
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public virtual void Render(UIDisplayList displayList)
		{
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public virtual void UpdateSize(LoRendererInterface renderer)
		{
			Width = 0;
			Height = 0;
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public virtual void UpdateLayout(LoRendererInterface renderer, int parentX, int parentY)
		{
			// The absolute position is the parent's position plus this element's offset; for
			// example, a parent at 100,50 and a relative offset of 10,5 give 110,55.
			AbsoluteX = parentX + RelativeX;
			AbsoluteY = parentY + RelativeY;
			
			if (EnableLogging)
			{
				LoLog.WriteLine("UpdateLayout \"{0}\" absolute x={1} y={2} (base)", Name, AbsoluteX, AbsoluteY);
			}
		}

		//--------------------------------------------------------------
		//
		//--------------------------------------------------------------
		public bool IsInside(int x, int y)
		{
			// Hidden elements never hit. Bounds are half-open: with AbsoluteX 10 and Width 20, x
			// from 10 to 29 is inside and 30 is not.
			return Visible && x >= AbsoluteX && x < (AbsoluteX + Width) && y >= AbsoluteY && y < (AbsoluteY + Height);
		}
	}
}
