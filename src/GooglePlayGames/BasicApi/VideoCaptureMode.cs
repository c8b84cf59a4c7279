/*
 * Capture mode enum where Unknown is -1, File 0 and Stream 1.
 */
using GooglePlayGames.OurUtils;
namespace GooglePlayGames.BasicApi
{
	public enum VideoCaptureMode
	{
		Unknown = -1,
		File,
		Stream
	}
}
