// The launcher's part: boots the phone (stubs/Android) with a home folder, launches the app from its
// manifest (or opens a share file with it) and hands over to the phone's console.
using System;
using System.IO;
using Android;

namespace Evteria.Start
{
    /// <summary>
    /// Usage: Evteria.Start [HOME] [--open FILE]. HOME is the phone's home folder, kept from one
    /// start to the next (default ~/.evteria-phone); FILE is a share file (*.Evteria) to open.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".evteria-phone");
            string open = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--open" && i + 1 < args.Length)
                {
                    open = args[++i];
                }
                else
                {
                    home = args[i];
                }
            }

            using (var phone = new Phone(home, typeof(SplashActivity).Assembly))
            {
                phone.Launch(open);
                new PhoneConsole(phone, Console.Out).Run(Console.In);
            }
        }
    }
}
