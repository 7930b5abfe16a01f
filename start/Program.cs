// The host's part: Unity would load the first scene and run its player loop.
public static class Program
{
    public static int Main(string[] args)
    {
        System.Console.WriteLine("start: the start path is not in the build yet");
        return 0;
    }
}
