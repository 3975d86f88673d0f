// Stand-in for the game's TTS service, run on its own: listens on 127.0.0.1 at the port given as the
// first argument (59125, GamePath.xml's debug/@tts, when none) until stopped.
using System;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 59125;
        using (new TtsService(port))
        {
            Console.WriteLine("TTS stand-in on http://127.0.0.1:" + port + "/process");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
