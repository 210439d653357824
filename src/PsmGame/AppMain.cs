/*
 * Creates the graphics context, the boot task and a touch converter sized to the frame buffer
 * inside a profiling scope, then initialises and starts the boot task, then loops forever.
 */
using System;
using System.Text;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Local;
using Local.Renderer;

namespace PsmGame
{
	public class AppMain
	{
		static GraphicsContext m_graphics;
		static BootTask m_bootTask;
		static Local.PsmTouchDataUtility m_psmTouchDataUtility;

		public static void Main( string[] args )
		{
			using ( new LoProfileSentry( "Initialise" ) )
			{
				LoLog.WriteLine( "Started" );

				m_graphics = new GraphicsContext();
				m_bootTask = new BootTask();
				m_psmTouchDataUtility = new PsmTouchDataUtility( m_graphics.GetFrameBuffer().Width, m_graphics.GetFrameBuffer().Height );

				m_bootTask.Initialise( m_graphics );
				m_bootTask.Start();
			}

			// Each frame pumps system events and publishes fresh pad and touch data through
			// LoGlobalInput before the boot task's Update and Render read it.
			while ( true )
			{
				SystemEvents.CheckEvents();
				LoGlobalInput.GamePadData = GamePad.GetData( 0 );
				LoGlobalInput.TouchData = m_psmTouchDataUtility.Convert( Touch.GetData( 0 ) );

				m_bootTask.Update();
				m_bootTask.Render();
			}
		}
	}
}
