/*
 * GameContext only holds the objects every screen shares. GameResources asks the provider for
 * fourteen resources at construction and keeps them in one array, whose order the getters depend
 * on. Status folds the fourteen states into a single answer, and each getter reads one fixed slot
 * and casts it to its font, texture or sound type.
 */
using System.Linq;
using Local.Renderer;
using Local.ResourceSystem;
using Local.Sounds;

namespace PsmGame
{
	/// <summary>
	/// The objects every screen shares, made by BootTask and handed to each screen's Initialise.
	/// </summary>
	class GameContext
	{
		public GameResources GameResources { get; set; }

		public GameRendererInterface GameRenderer { get; set; }

		public GameSettings GameSettings { get; set; }

		public GameStats GameStats { get; set; }

		public GameTickets GameTickets { get; set; }

		public StageSettings StageSettings { get; set; }

		public GameTask GameTask { get; set; }

		public ResultsDialog ResultsDialog { get; set; }

		public ShopScreen ShopScreen { get; set; }

		public StageSelectMenu StageSelectMenu { get; set; }

		public StageStatsScreen StageStatsScreen { get; set; }
	}

	/// <summary>
	/// The game's fonts, textures and sounds. They are requested when this is made and can be used
	/// once Status is Loaded; the fonts are the system font in five sizes.
	/// </summary>
	class GameResources
	{
		/// <summary>
		/// Indexed by position: slots 0 to 4 are fonts, 5 to 10 textures and 11 to 13 sounds.
		/// </summary>
		IResource[] m_resources;

		public GameResources( IResourceProvider provider )
		{
			// The order of this list is the contract with the getters below; inserting an entry
			// anywhere but the end shifts every later index, so a getter would return the wrong
			// resource or fail its cast.
			m_resources = new IResource[]
			{
				provider.RequestFont( string.Empty, 16, false ),
				provider.RequestFont( string.Empty, 20, false ),
				provider.RequestFont( string.Empty, 20, true ),
				provider.RequestFont( string.Empty, 28, true ),
				provider.RequestFont( string.Empty, 48, true ),
				provider.RequestTexture( "game.png" ),
				provider.RequestTexture( "help0.png" ),
				provider.RequestTexture( "help1.png" ),
				provider.RequestTexture( "help2.png" ),
				provider.RequestTexture( "help3.png" ),
				provider.RequestTexture( "help4.png" ),
				provider.RequestSound( "menu.wav" ),
				provider.RequestSound( "menu_back.wav" ),
				provider.RequestSound( "menu_dead_end.wav" ),
			};
		}

		/// <summary>
		/// Error if any resource failed, Loading while any is still loading, else Loaded.
		/// </summary>
		public ResourceStatus Status
		{
			get
			{
				// Error is checked first, so one failed resource reports Error even while others
				// are still loading.
				if ( m_resources.Any( resource => resource.Status == ResourceStatus.Error ) )
				{
					return ResourceStatus.Error;
				}

				// With thirteen resources Loaded and one still loading, All is false and the
				// result is Loading.
				return m_resources.All( resource => resource.Status == ResourceStatus.Loaded ) ? ResourceStatus.Loaded : ResourceStatus.Loading;
			}
		}

		public LoFont TinyFont { get { return m_resources[0].GetResource<LoFont>(); } }

		public LoFont LittleFont { get { return m_resources[1].GetResource<LoFont>(); } }

		public LoFont LittleBoldFont { get { return m_resources[2].GetResource<LoFont>(); } }

		public LoFont MediumBoldFont { get { return m_resources[3].GetResource<LoFont>(); } }

		public LoFont BigBoldFont { get { return m_resources[4].GetResource<LoFont>(); } }

		/// <summary>
		/// Slot 5, directly after the five fonts.
		/// </summary>
		public LoTexture GameTexture { get { return m_resources[5].GetResource<LoTexture>(); } }

		public LoTexture HelpTexture0 { get { return m_resources[6].GetResource<LoTexture>(); } }

		public LoTexture HelpTexture1 { get { return m_resources[7].GetResource<LoTexture>(); } }

		public LoTexture HelpTexture2 { get { return m_resources[8].GetResource<LoTexture>(); } }

		public LoTexture HelpTexture3 { get { return m_resources[9].GetResource<LoTexture>(); } }

		public LoTexture HelpTexture4 { get { return m_resources[10].GetResource<LoTexture>(); } }

		/// <summary>
		/// Slots 11 to 13 are the three sounds, in the order requested.
		/// </summary>
		public LoSound MenuSound { get { return m_resources[11].GetResource<LoSound>(); } }

		public LoSound MenuBackSound { get { return m_resources[12].GetResource<LoSound>(); } }

		public LoSound MenuDeadEndSound { get { return m_resources[13].GetResource<LoSound>(); } }
	}
}
