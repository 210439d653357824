using Local;
using Local.Renderer;
using Local.UI;

namespace PsmGame
{
	/// <summary>
	/// Shown when a task throws: the message and first stack lines that LoGlobalExceptionStore
	/// kept. Its font is loaded up front, so it does not rely on the game's resources.
	/// </summary>
	class ErrorScreen : LoTaskBase
	{
		LoRendererInterface m_renderer;
		LoFont m_font;
		UIPanel m_panel;

		public void Initialise( LoRendererInterface renderer )
		{
			m_renderer = renderer;
			m_font = renderer.LoadFont( string.Empty, 20, false );
		}

		public override void Start()
		{
			m_panel = new UIPanel();
			m_panel.Width = m_renderer.Width;
			m_panel.Height = m_renderer.Height;

			string[] lines =
			{
				LoGlobalExceptionStore.LastExceptionMessage,
				LoGlobalExceptionStore.LastExceptionLine0,
				LoGlobalExceptionStore.LastExceptionLine1,
				LoGlobalExceptionStore.LastExceptionLine2,
			};

			foreach ( string line in lines )
			{
				UILabel label = m_panel.CreateAddChild<UILabel>( "line" );
				label.MaxWidth = m_panel.Width * 9 / 10;
				label.Configure( m_renderer, m_font, line ?? string.Empty, LoColorConstants.Black );
			}

			UIFlowLayout layout = new UIFlowLayout();
			layout.SetOrientation( UIOrientation.Vertical );
			layout.SetHorizontalAlignment( UIHorizontalAlignment.Middle );
			layout.SetVerticalAlignment( UIVerticalAlignment.Middle );
			m_panel.Layout = layout;
			m_panel.UpdateLayout( m_renderer, 0, 0 );
		}

		public override void Stop()
		{
			m_panel = null;
		}

		public override void Render()
		{
			m_renderer.SetClearColor( LoColorConstants.White );
			m_renderer.Begin();
			m_renderer.Clear();
			m_panel.Render( m_renderer );
			m_renderer.End();
		}
	}
}
