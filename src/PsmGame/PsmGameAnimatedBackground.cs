/*
 * Draws a decorative layer of rotating sprites falling down the screen. The constructor and
 * Initialise spawn sprites above the visible area. For the first ten seconds after Initialise,
 * Update holds them still; after that it moves each one by its own speed times the seconds since
 * the previous Update, and Render draws those near or inside the screen. A sprite that falls past
 * the bottom goes to the free list and is immediately reused as a fresh sprite, so the count stays
 * fixed: 21 after construction plus Initialise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Local.Renderer;

namespace PsmGame
{
	internal class AnimatedSprite
	{
		public float m_x;
		public float m_y;
		public float m_yspeed;
		public float m_rotation;
		public float m_rotationSpeed;
		public float m_scale;
	} // class AnimatedSprite

	internal class AnimatedBackground
	{
		// Attributes
		private static readonly int c_spriteSize = 128;
		private static readonly int c_spriteCount = 20;
		private static readonly float c_initialDelaySeconds = 10.0f;
		private LoRendererInterface m_renderer;
		private LoTexture m_texture;
		private Stopwatch m_timer;
		private Random m_random;
		private bool m_active;
		/// <summary>
		/// m_sprites holds live sprites, and m_freeList holds recycled ones. m_workList is a
		/// per-Update copy of m_sprites, so sprites can be removed and added while the copy is
		/// iterated; looping over m_sprites directly would throw once it changed.
		/// </summary>
		private List<AnimatedSprite> m_sprites;
		private List<AnimatedSprite> m_freeList;
		private List<AnimatedSprite> m_workList;

		public AnimatedBackground(LoRendererInterface renderer)
		{
			m_renderer = renderer;
			m_timer = new Stopwatch();
			m_random = new Random();
			m_sprites = new List<AnimatedSprite>();
			m_freeList = new List<AnimatedSprite>();
			m_workList = new List<AnimatedSprite>();
			// Reads the renderer's Width and Height, so the renderer must be ready when this
			// object is built.
			SpawnSprite();
		}

		public void Initialise(GameResources resources)
		{
			// Store resources
			m_texture = resources.GameTexture;

			// Start timer
			m_timer.Reset();
			m_timer.Start();

			// Fake a few extra sprites to start things off
			for (int i = 0; i < c_spriteCount; i++)
				SpawnSprite();

			// Reset on every Initialise, so the ten-second wait starts again.
			m_active = false;
		}

		public void Shutdown()
		{
			// Forget resources
			m_texture = null;

			// Stop timer
			m_timer.Stop();

			// Clear sprites
			m_sprites.Clear();
			m_freeList.Clear();
		}

		private AnimatedSprite AllocateSprite()
		{
			AnimatedSprite sprite = null;

			if (m_freeList.Count != 0)
			{
				// A reused sprite keeps its old fields until SpawnSprite overwrites them, and
				// SpawnSprite leaves m_rotation as it was.
				sprite = m_freeList[m_freeList.Count - 1];
				m_freeList.RemoveAt(m_freeList.Count - 1);
			}
			else
			{
				sprite = new AnimatedSprite();
			}

			return sprite;
		}

		private void DeallocateSprite(AnimatedSprite sprite)
		{
			m_freeList.Add(sprite);
		}

		private void SpawnSprite()
		{
			// Create sprite
			AnimatedSprite sprite = AllocateSprite();
			// Random.Next excludes its upper bound. This puts x in [-128, Width+128), scale at
			// 0.30 to 0.99, speed at 75 to 199 pixels per second and spin at 50 to 299 degrees per
			// second. y falls in [-4·Height, -128), so sprites enter at staggered times; for a
			// height of 544, y starts between -2176 and -129.
			sprite.m_x = m_random.Next(-c_spriteSize, m_renderer.Width + c_spriteSize);
			sprite.m_y = m_random.Next(-m_renderer.Height * 4, -c_spriteSize);
			sprite.m_scale = m_random.Next(30, 100) / 100.0f;
			sprite.m_yspeed = m_random.Next(75, 200);
			sprite.m_rotationSpeed = m_random.Next(50, 300);

			if ((m_random.Next() & 1) != 0)
			{
				sprite.m_rotationSpeed = -sprite.m_rotationSpeed;
			}

			// Add sprite
			m_sprites.Add(sprite);
		}

		public void Update()
		{
			// Seconds since the last timer reset; for example, 16 ms gives 0.016, and a sprite
			// with speed 100 then moves 1.6 pixels.
			float timeDelta = m_timer.ElapsedMilliseconds / 1000.0f;

			if (m_active)
			{
				m_workList.Clear();
				m_workList.AddRange(m_sprites);
				foreach (AnimatedSprite sprite in m_workList)
				{
					// Update position
					sprite.m_y += sprite.m_yspeed * timeDelta;
					sprite.m_rotation += sprite.m_rotationSpeed * timeDelta;

					// Check for edge
					if (sprite.m_y >= m_renderer.Height)
					{
						// Remove and deallocate old sprite
						m_sprites.Remove(sprite);
						DeallocateSprite(sprite);

						// Spawn new sprite
						SpawnSprite();
					}
				}

				// Update timer
				m_timer.Reset();
				m_timer.Start();
			}
			else
			{
				// Wait for initial delay to expire
				if (timeDelta >= c_initialDelaySeconds)
				{
					// Resetting here keeps the ten waiting seconds out of the first movement step.
					m_active = true;
					m_timer.Reset();
					m_timer.Start();
				}
			}
		}

		public void Render()
		{
			// Render
			m_renderer.SetColor(LoColorConstants.White);
			m_renderer.SetRotationEnable(true);
			m_renderer.SetBlendEnable(true);
			foreach (AnimatedSprite sprite in m_sprites)
			{
				// Get sprite geometry
				int x = (int)sprite.m_x;
				int y = (int)sprite.m_y;
				int w = (int)(c_spriteSize * sprite.m_scale);
				int h = w;
				float rot = sprite.m_rotation;

				// Check for intersection with display
				if ((y + c_spriteSize) >= 0)
				{
					// Render sprite
					m_renderer.SetRotation(rot);
					// The source is a fixed 128 by 128 region at (384, 320) of the game texture,
					// scaled to w by w; at scale 0.5 that is 64 by 64.
					m_renderer.DrawTextureEx(m_texture, x, y, w, h, 384, 320, c_spriteSize, c_spriteSize);
				}
			}
			// Switched off again so later drawing does not inherit rotation or blending.
			m_renderer.SetBlendEnable(false);
			m_renderer.SetRotationEnable(false);
		}
	} // class AnimatedBackground

} // namespace PsmGame
