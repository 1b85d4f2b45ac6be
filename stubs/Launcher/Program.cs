// The launcher's start: the stand-in phone starts the activity that the Droid head marks as its
// main launcher, then reads the user's commands from standard input, one a line.
using System;
using System.Globalization;
using System.Threading;
using Xamarin.Forms.Platform.Android;

namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Phone.Log = Console.WriteLine;
            Screen.Start();
            Console.Write(Screen.Print());
            Console.WriteLine("commands: tap X | type X TEXT | enter X | pick X ITEM | select LIST ITEM | check TEXT | map LAT LNG | sign | photo FILE|none | position LAT LNG|none | network on|off | back | screen | quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                try
                {
                    if (!Screen.Command(line))
                        break;
                    Console.Write(Screen.Print());
                }
                catch (Exception ex)
                {
                    Console.WriteLine("! " + ex.Message);
                }
            }
            return 0;
        }
    }
}
