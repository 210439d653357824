/*
 * Moves focus between UI elements with the stick, D-pad, Enter and Back, shows the focus with an
 * animated pointer, and records touches. Update must run each frame after LoGlobalInput is filled.
 * IsPressed and IsTouched then report what that Update recorded. A touch hides the pointer, and
 * after 7.5 seconds without one the pointer reappears on the default button.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Local;
using Local.UI;
using Sce.PlayStation.Core.Input;
using Local.Renderer;

namespace PsmGame
{
	public class ButtonInputHelper
	{
		/// <summary>
		/// Creates the pointer as a child of parentPanel and focuses the default button. The idle
		/// timer starts at once, so the idle refocus can happen 7.5 seconds after construction.
		/// </summary>
		public ButtonInputHelper(UIPanel parentPanel, LoTexture texture, UIButton defaultButton, UIButton backButton)
		{
			m_buttonToAdjacentButton = new Dictionary<UIElement, UIElement[]>();
			m_repeatTimer = new Stopwatch();
			m_idleTimer = new Stopwatch();
			m_idleTimer.Start();

			m_pointer = parentPanel.CreateAddChild<UIAnimatedPointer>("pointer");
			m_pointer.Configure(defaultButton, texture);
			FocusedElement = defaultButton;

			m_defaultButton = defaultButton;
			m_backButton = backButton;
			m_overrideVisible = true;
		}

		private static readonly int c_initialDelayMillis = 300;
		private static readonly int c_repeatIntervalMillis = 150;
		private static readonly int c_idleMillis = 7500;

		private Dictionary<UIElement, UIElement[]> m_buttonToAdjacentButton;
		private Stopwatch m_repeatTimer;
		private Stopwatch m_idleTimer;
		private UIButton m_defaultButton;
		private UIButton m_backButton;
		private UIAnimatedPointer m_pointer;
		private bool m_directionActive;
		private bool m_directionRepeating;
		private bool m_buttonPressed;
		private UIElement m_focusedButton;
		private bool m_overrideVisible;
		/// <summary>
		/// Static, so the pointer's shown or hidden state is shared by every helper instance and
		/// carries over from one to the next.
		/// </summary>
		private static bool s_internalVisible = false;

		private bool m_touchPressed;
		private int m_touchX;
		private int m_touchY;

		/// <summary>
		/// Setting focus also retargets the pointer. There is no getter.
		/// </summary>
		public UIElement FocusedElement
		{
			set 
			{
				m_focusedButton = value;
				m_pointer.Target = m_focusedButton;
			}
		}

		/// <summary>
		/// Turning it off hides the pointer at once. Turning it on restarts the idle timer, giving
		/// a fresh 7.5 seconds before the default-button refocus.
		/// </summary>
		public bool Visible
		{
			get { return m_overrideVisible; }
			set
			{
				if (m_overrideVisible != value)
				{
					m_overrideVisible = value;
					if (value == false)
					{
						m_pointer.Visible = false;
					}
					else
					{
						if (m_idleTimer.IsRunning)
						{
							m_idleTimer.Reset();
							m_idleTimer.Start();
						}
					}
				}
			}
		}

		/// <summary>
		/// Neighbour order up, right, down, left matches direction indexes 0 to 3, and a null
		/// neighbour blocks that move. Adding the same element twice throws.
		/// </summary>
		public void AddElement(UIElement element, UIElement up, UIElement right, UIElement down, UIElement left)
		{
			m_buttonToAdjacentButton.Add(element, new UIElement[] {up, right, down, left});
		}

		/// <summary>
		/// An Enter release takes precedence. On that frame only the focused button counts, even if
		/// a finger is down elsewhere. Otherwise a touch counts on every frame the finger is down
		/// inside the button.
		/// </summary>
		public bool IsPressed(UIButton button)
		{
			if (button != null)
			{
				if (m_buttonPressed)
				{
					return (button == m_focusedButton);
				}
				else if(m_touchPressed)
				{
					return (button.IsInside(m_touchX, m_touchY));
				}
			}

			return false;
		}

		public bool IsPressed(UITableRow row)
		{
			if (row != null)
			{
				if (m_buttonPressed)
				{
					// A row counts as focused when its BorderElement is the focused element.
					return (row.BorderElement == m_focusedButton);
				}
				else if (m_touchPressed)
				{
					return (row.IsInside(m_touchX, m_touchY));
				}
			}

			return false;
		}

		public bool IsTouched(UIButton button)
		{
			return (button != null && m_touchPressed && button.IsInside(m_touchX, m_touchY));
		}

		public bool IsTouched(UITableRow row)
		{
			return (row != null && m_touchPressed && row.IsInside(m_touchX, m_touchY));
		}

		private void OnDirectionPressed(int direction)
		{
			// An element missing from the table keeps focus where it is.
			if (m_focusedButton != null && m_buttonToAdjacentButton.ContainsKey(m_focusedButton))
			{
				UIElement newButton = m_buttonToAdjacentButton[m_focusedButton][direction];

				if (newButton != null)
				{
					FocusedElement = newButton;
				}
			}
		}

		/// <summary>
		/// Checks in the order up, right, down, left, so Up with Right gives 0. With no direction
		/// held it returns -1.
		/// </summary>
		private int GetDPadDirection()
		{
			int direction = -1;
			if ((LoGlobalInput.GamePadData.Buttons & GamePadButtons.Up) != 0)
			{
				direction = 0;
			} 
			else if ((LoGlobalInput.GamePadData.Buttons & GamePadButtons.Right) != 0)
			{
				direction = 1;
			}
			else if ((LoGlobalInput.GamePadData.Buttons & GamePadButtons.Down) != 0)
			{
				direction = 2;
			}
			else if ((LoGlobalInput.GamePadData.Buttons & GamePadButtons.Left) != 0)
			{
				direction = 3;
			}
			return direction;
		}
		public void Update()
		{
			float analogX = LoGlobalInput.GamePadData.AnalogLeftX;
			float analogY = LoGlobalInput.GamePadData.AnalogLeftY;
			// The stick takes priority, and the D-pad is read only when the stick is inside the
			// deadzone.
			int direction = LoMath.ConvertAnalogToDirection(analogX, analogY, Globals.AnalogDeadZone, 4);

			if (direction == -1)
			{
				direction = GetDPadDirection();
			}

			if (direction != -1)
			{
				// Holding a direction moves focus at once, again after 300 ms, then every 150 ms.
				// A 600 ms hold moves at 0, 300, 450 and 600 ms.
				if (!m_directionActive)
				{
					m_directionActive = true;
					m_repeatTimer.Reset();
					m_repeatTimer.Start();
					OnDirectionPressed(direction);
				}
				else
				{
					if (!m_directionRepeating)
					{
						if (m_repeatTimer.ElapsedMilliseconds >= c_initialDelayMillis)
						{
							m_directionRepeating = true;
							m_repeatTimer.Reset();
							m_repeatTimer.Start();
							OnDirectionPressed(direction);
						}
					}
					else
					{
						if (m_repeatTimer.ElapsedMilliseconds >= c_repeatIntervalMillis)
						{
							m_repeatTimer.Reset();
							m_repeatTimer.Start();
							OnDirectionPressed(direction);
						}
					}
				}
				
				s_internalVisible = true;
			}
			else
			{
				m_directionActive = false;
				m_directionRepeating = false;
			}

			// ButtonsUp makes Enter count on the frame it is released, not while it is held.
			m_buttonPressed = ((LoGlobalInput.GamePadData.ButtonsUp & GamePadButtons.Enter) != 0);
			if (m_buttonPressed)
			{
				s_internalVisible = true;
			}

			// The first Back release moves focus to the back button, and a second one presses it.
			if (m_backButton != null && ((LoGlobalInput.GamePadData.ButtonsUp & GamePadButtons.Back) != 0))
			{
				if (m_focusedButton == m_backButton)
				{
					m_buttonPressed = true;
				}
				else
				{
					FocusedElement = m_backButton;
				}

				s_internalVisible = true;
			}

			// Only the first touch is checked. A touch hides the pointer and restarts the idle
			// timer, while stick and button input never reset that timer.
			if (LoGlobalInput.TouchData.Count > 0 && LoGlobalInput.TouchData0.Status == TouchStatus.Down)
			{
				m_touchPressed = true;
				m_touchX = LoGlobalInput.TouchData0.X;
				m_touchY = LoGlobalInput.TouchData0.Y;

				//stop focusing
				m_idleTimer.Reset();
				m_idleTimer.Start();
				s_internalVisible = false;
			}
			else
			{
				m_touchPressed = false;
			}

			// Re-shows the pointer on the default button once it is hidden and 7.5 seconds have
			// passed since the last touch or timer restart.
			if (m_overrideVisible && s_internalVisible == false && m_idleTimer.ElapsedMilliseconds >= c_idleMillis)
			{
				s_internalVisible = true;
				FocusedElement = m_defaultButton;
			}

			// When Visible is off, the pointer stays hidden whatever the shared state says.
			if (m_overrideVisible == false)
			{
				m_pointer.Visible = false;
			}
			else
			{
				m_pointer.Visible = s_internalVisible;
			}
		}
	}
}
