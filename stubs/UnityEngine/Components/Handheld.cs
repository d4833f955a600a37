// Stand-in for UnityEngine's Handheld (the phone's full-screen movie player): prints the movie's path and returns (engine stand-in, see DESIGN.md).
namespace UnityEngine
{
    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            System.Console.WriteLine("[movie] " + path);
            return true;
        }
    }
}
