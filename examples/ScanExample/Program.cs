using System;
using System.Threading;
using MotoSDL;

// Claims the first attached scanner, presents the barcode given on the command line to the
// scan engine's stand-in, pulls the trigger and prints what Decoded delivers.
class Program
{
    static int Main(string[] args)
    {
        string barcode = args.Length > 0 ? args[0] : "6901234567892";
        foreach (SDLScanner scanner in SDLScanner.AttachedScanners)
        {
            using (ManualResetEvent decoded = new ManualResetEvent(false))
            {
                scanner.Claim();
                Console.WriteLine("{0} claimed, serial number {1}", scanner, scanner.SerialNumber);
                scanner.DecodeMode();
                scanner.Decoded += delegate (object sender, EventArgs e)
                {
                    Console.WriteLine("Decoded: " + ((DecodeData)e).Text);
                    decoded.Set();
                };
                SDL_DRV.Present(barcode);
                scanner.Trigger = true;
                bool done = decoded.WaitOne(5000);
                scanner.Trigger = false;
                scanner.Release();
                return done ? 0 : 1;
            }
        }
        return 1;
    }
}
