using System.IO;
using Local;

namespace PsmGame
{
	/// <summary>
	/// The save files in the app's save area, written through LoFileIO: the settings plainly, the
	/// profile (tickets, then the stats records) secure. The loading screen reads them back.
	/// </summary>
	static class GameSaveData
	{
		public static readonly string SettingsFilename = "/Documents/settings.dat";
		public static readonly string ProfileFilename = "/Documents/profile.dat";

		public static void WriteSettings( GameSettings gameSettings )
		{
			using ( MemoryStream stream = new MemoryStream() )
			{
				gameSettings.Write( stream );
				LoFileIO.WriteFile( SettingsFilename, stream.ToArray(), false );
			}
		}

		public static void WriteProfile( GameTickets gameTickets, GameStats gameStats )
		{
			using ( MemoryStream stream = new MemoryStream() )
			{
				gameTickets.Write( stream );
				BinaryWriter writer = new BinaryWriter( stream );
				gameStats.Write( writer );
				writer.Flush();
				LoFileIO.WriteFile( ProfileFilename, stream.ToArray(), true );
			}
		}
	}
}
